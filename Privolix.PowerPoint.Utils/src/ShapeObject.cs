/*
 * Describes one shape or group found on a slide: its name, its Office shape type stored as the
 * enum's name text, a count that starts at 1, an image identifier picked from the name, whether it
 * is a group, and a group id. The group id ties entries together. SelectSimilarForm shows group
 * entries as radio buttons tagged with their id and counts the member entries whose GroupId
 * matches. Entries order by name.
 */
using System;
using MsCore = Microsoft.Office.Core;

namespace Privolix.PowerPoint.Utils
{
    public class ShapeObject : IComparable<ShapeObject>
    {
        private string shapeName;
        private int shapeCount;
        private string shapeType;
        private string imageName;
        private bool groupShape;
        private int groupId;

        public ShapeObject(string name, MsCore.MsoShapeType msoShapeType, bool group, int grpId)
        {
            this.ShapeName = name;
            this.ShapeType = msoShapeType.ToString();
            this.ShapeCount = 1;
            this.GroupShape = group;
            this.GroupId = grpId;
            this.ImageName = GetImageName();
        }

        /// <summary>
        /// Chooses the image from the shape name, not from ShapeType. Names are matched exactly,
        /// and anything else gets the default. It runs last in the constructor because it reads the
        /// name field.
        /// </summary>
        private string GetImageName()
        {
            switch (shapeName)
            {
                case "TextBox":
                    return "ActiveXTextBox";
                case "Table":
                    return "SlideMasterTablePlaceholderInsert";
                case "Picture":
                    return "SlideMasterPicturePlaceholderInsert";
                case "Placeholder":
                    return "SlideMasterMasterLayout";
                case "Chart":
                    return "ChartInsert";
                case "SmartArt":
                    return "SmartArtInsert";
                case "Autoshape":
                    return "ShapesMoreShapes";
                default:
                    return "SlideMasterContentPlaceholderInsert";
            }
        }

        public string ShapeName
        {
            get { return shapeName; }
            set { shapeName = value; }
        }

        public int ShapeCount
        {
            get { return shapeCount; }
            set { shapeCount = value; }
        }

        public string ShapeType
        {
            get { return shapeType; }
            set { shapeType = value; }
        }

        public string ImageName
        {
            get { return imageName; }
            set { imageName = value; }
        }

        public bool GroupShape
        {

            get { return groupShape; }
            set { groupShape = value; }
        }

        public int GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        /**********************
        * INTERFACE FUNCTION
        **********************/
        public int CompareTo(ShapeObject other)
        {
            // Orders by name with string comparison, which is the same key LoadControls sorts
            // group entries by.
            return this.ShapeName.CompareTo(other.ShapeName);
        }
    }
}
