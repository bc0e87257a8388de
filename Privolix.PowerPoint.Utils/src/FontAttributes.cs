/*
 * Declares ten internal font attribute kinds, numbered 0 (FontName) to 9 (Emboss) in declaration
 * order.
 */
namespace Privolix.PowerPoint.Utils
{
	#region Define Enums
	internal enum FontAttributes
	{
		FontName,
		FontSize,
		FontColor,
		Bold,
		Italic,
		Shadow,
		Subscript,
		Superscript,
		Underline,
		Emboss
	}
	#endregion
}
