/*
 * Holds one text formatting value found in a selection, pairing an attribute kind such as FontSize
 * with its value text, a usage count that starts at 1 and an image identifier chosen from the
 * kind. Instances order by their value text, which is the same key SelectSimilarForm sorts on when
 * it lays out its checkbox lists.
 */
using System;

namespace Privolix.PowerPoint.Utils
{
    public class AttributeObject : IComparable<AttributeObject>
    {
        private string attributeName;
        private int attributeCount;
        private string attributeType;
        private string imageName;

        public AttributeObject(string name, string type)
        {
            this.AttributeName = name;
            this.AttributeType = type;
            this.AttributeCount = 1;
            this.ImageName = GetImageName();
        }

        /// <summary>
        /// Maps the attribute kind to an image identifier by exact, case-sensitive match. Any other
        /// kind, null included, falls to the default identifier. It reads the field, so the
        /// constructor must set AttributeName before calling it.
        /// </summary>
        private string GetImageName()
        {
            switch(attributeName)
            {
                case "FontName":
                    return "FontDialog";
                case "FontSize":
                    return "FontSizeDecrease";
                case "FontColor":
                    return "QuickStylesGallery";
                case "Italic":
                    return "Italic";
                case "Bold":
                    return "Bold";
                case "Shadow":
                    return "Shadow";
                case "Subscript":
                    return "Subscript";
                case "Superscript":
                    return "Superscript";
                case "Underline":
                    return "Underline";
                default:
                    return "SlideMasterContentPlaceholderInsert";
            }
        }

        public string AttributeName
        {
            get { return attributeName; }
            set { attributeName = value; }
        }

        public int AttributeCount
        {
            get { return attributeCount; }
            set { attributeCount = value; }
        }

        public string AttributeType
        {
            get { return attributeType; }
            set { attributeType = value; }
        }

        public string ImageName
        {
            get { return imageName; }
            set { imageName = value; }
        }

        /**********************
        * INTERFACE FUNCTION
        **********************/
        public int CompareTo(AttributeObject other)
        {
            // Compares the value text as strings, so "12" orders before "9". Both the other object
            // and both types must be non-null.
            return this.AttributeType.CompareTo(other.AttributeType);
        }
    }
}
