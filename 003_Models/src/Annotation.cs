/*
 * Persistent model of a drawn shape on a slide, stored as a MongoDB document that is linked to a
 * slide and a user by ObjectId strings. Most geometry and style values are nullable, so a shape
 * stores only what applies to its kind. Points holds the vertices, and the two update methods
 * derive the stored bounding box from them. Callers must fill Points before calling either method,
 * because the bounds are not kept in step automatically.
 */
using Utilities;
using System;
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace Models
{
    public class Annotation : MongoObject
    {
        /// <summary>
        /// Stored as a BSON ObjectId, so a non-null value must be a 24-character hex string for
        /// serialization to succeed.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public string SlideId { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public string UserId { get; set; }

        public string UUID { get; set; }
        public string Type { get; set; }
        public Single? Left { get; set; }
        public Single? Top { get; set; }
        public Single? Width { get; set; }
        public Single? Height { get; set; }
        public string OriginX { get; set; }
        public string OriginY { get; set; }
        public Single? Rx { get; set; }
        public Single? Ry { get; set; }
        public Single? Angle { get; set; }
        public string Fill { get; set; }
        public string DefaultStroke { get; set; }
        public Single? StrokeWidthDefault { get; set; }
        public Boolean? HasControls { get; set; }
        public string Path { get; set; }
        public Single? PathLeft { get; set; }
        public Single? PathTop { get; set; }
        public string PathOriginX { get; set; }
        public string PathOriginY { get; set; }
        public Single? LineLeft { get; set; }
        public Single? LineTop { get; set; }
        public Single? LineX1 { get; set; }
        public Single? LineX2 { get; set; }
        public Single? LineY1 { get; set; }
        public Single? LineY2 { get; set; }

        public String Label { get; set; }
        public Single? LabelLeft { get; set; }
        public Single? LabelTop { get; set; }
        public Single? LabelDefaultFontSize { get; set; }
        public String LabelColor { get; set; }
        public Boolean? LabelSelectable { get; set; }
        public String LabelFont { get; set; }
        public Single? ZoomLevel { get; set; }

        public double? MinX { get; set; }
        public double? MinY { get; set; }
        public double? MaxX { get; set; }
        public double? MaxY { get; set; }

        public List<Point> Points { get; set; }

        public Boolean Labeled { get; set; }

        /// <summary>
        /// Recomputes all four bounds in one pass over Points, which must not be null. The four
        /// checks are independent rather than else-if, so the first point sets both its minimum and
        /// maximum. Example: points (2,5) and (7,1) give MinX 2, MinY 1, MaxX 7, MaxY 5. With an
        /// empty list the float extremes are stored unchanged, leaving MinX above MaxX.
        /// </summary>
        public void UpdateMax()
        {
            // Starting from the float extremes means any real coordinate replaces them on the
            // first comparison.
            double new_min_x = float.MaxValue;
            double new_min_y = float.MaxValue;
            double new_max_x = float.MinValue;
            double new_max_y = float.MinValue;

            foreach (var p in this.Points)
            {
                double x = p.X;
                double y = p.Y;
                if (x > new_max_x)
                    new_max_x = x;
                if (y > new_max_y)
                    new_max_y = y;
                if (x < new_min_x)
                    new_min_x = x;
                if (y < new_min_y)
                    new_min_y = y;
            }

            this.MaxX = new_max_x;
            this.MaxY = new_max_y;
            this.MinX = new_min_x;
            this.MinY = new_min_y;
        }

        /// <summary>
        /// Refreshes MaxY alone and leaves the other three bounds as they were. The same null and
        /// empty rules as UpdateMax apply, so an empty list stores float.MinValue.
        /// </summary>
        public void UpdateMaxY()
        {
            double new_max_y = float.MinValue;

            foreach (var p in this.Points)
            {
                double y = p.Y;
                if (y > new_max_y)
                    new_max_y = y;
            }

            this.MaxY = new_max_y;
        }

    }
}
