using System.Xml.Serialization;

namespace Privolix.Framework
{
	/// <summary>
	/// Class that represents result of a POST message transaction to the PRIVOLIX. Right now it has
	/// only one property; however; in future it can be used to return more information back to the
	/// client.
	/// </summary>
	[XmlRoot("MR")]
	public class PostMessageResult
	{
		#region Constructor

		public PostMessageResult()
		{
		}

		#endregion

		#region Object Properties

		/// <summary>
		/// A single property, on successful execution gets the value 1.
		/// </summary>
		[XmlAttribute("S")]
		public byte Success
		{
			// The value is fixed at 1 and has no setter, so it is not read back on deserialization
			// and any received instance reports 1.
			get { return (byte)0x1; }
		}

		#endregion
	}
}
