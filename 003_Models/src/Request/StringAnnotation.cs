/*
 * Holds an annotation as sent by the client, with mostly nullable shape, line, path and label
 * fields, and turns it into an Annotation. ToAnnotation copies matching properties through
 * AutoMapper, fills in an id when none was given, and for type "4" annotations computes the
 * bounding box of Points into MinX, MinY, MaxX and MaxY.
 */
using AutoMapper;
using Models;
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.Extension;

namespace Models.Request
{
    public class StringAnnotation
    {
        public string Id { get; set; }
        public string SlideId { get; set; }
        public string UserId { get; set; }
        public string UUID { get; set; }
        public string Type { get; set; }
        public float? Left { get; set; }
        public float? Top { get; set; }
        public float? Width { get; set; }
        public float? Height { get; set; }
        public string OriginX { get; set; }
        public string OriginY { get; set; }
        public float? Rx { get; set; }
        public float? Ry { get; set; }
        public float? Angle { get; set; }
        public string Fill { get; set; }
        public string DefaultStroke { get; set; }
        public float? StrokeWidthDefault { get; set; }
        public bool? HasControls { get; set; }
        public string Path { get; set; }
        public float? PathLeft { get; set; }
        public float? PathTop { get; set; }
        public string PathOriginX { get; set; }
        public string PathOriginY { get; set; }
        public float? LineLeft { get; set; }
        public float? LineTop { get; set; }
        public float? LineX1 { get; set; }
        public float? LineX2 { get; set; }
        public float? LineY1 { get; set; }
        public float? LineY2 { get; set; }
        public string Label { get; set; }
        public float? LabelLeft { get; set; }
        public float? LabelTop { get; set; }
        public float? LabelDefaultFontSize { get; set; }
        public string LabelColor { get; set; }
        public bool? LabelSelectable { get; set; }
        public string LabelFont { get; set; }
        public float? ZoomLevel { get; set; }
        public bool? IsDeleted { get; set; }

        // thuộc tính thêm cho annotation type 4
        public List<Point> Points { get; set; }

        //2021-03-28 thêm label cho annotation
        public string LabelId { get; set; }

        public string LabelName { get; set; }

        /// <summary>
        /// A new mapper configuration is built on every call and copies the properties with
        /// matching names from this object onto a new Annotation.
        /// </summary>
        public Annotation ToAnnotation()
        {
            var mapperConfig = new MapperConfiguration(cfg => { cfg.CreateMap<StringAnnotation, Annotation>(); });
            var mapper = new Mapper(mapperConfig);
            var annotation = mapper.Map<Annotation>(this);

            // A null or empty Id gets an id from GenerateId on the mapped annotation, and any
            // other Id is kept as given.
            annotation.Id = Id.IsNullOrEmpty() ? annotation.GenerateId() : Id;

            // set Max Min X,Y for polygon
            if (annotation.Type == "4")
            {
                // When Points is null or empty, the bounds step is skipped and this method leaves
                // MinX, MinY, MaxX and MaxY unset.
                if (annotation.Points != null && annotation.Points.Count > 0)
                {
                    // Seeding the lows with float.MaxValue and the highs with float.MinValue makes
                    // the first point set all four bounds, so a single point gives equal minimum
                    // and maximum.
                    double Lowest_X = float.MaxValue;
                    double Lowest_Y = float.MaxValue;
                    double Highest_X = float.MinValue;
                    double Highest_Y = float.MinValue;

                    foreach (Point p in annotation.Points)
                    {
                        double ptX = p.X;
                        double ptY = p.Y;

                        if (ptX > Highest_X) Highest_X = ptX;
                        if (ptY > Highest_Y) Highest_Y = ptY;
                        if (ptX < Lowest_X) Lowest_X = ptX;
                        if (ptY < Lowest_Y) Lowest_Y = ptY;

                        // The bounds are written after every point, so after the loop they hold
                        // the extremes over all points; for points (2,5), (7,1) and (4,9) the
                        // result is MinX 2, MaxX 7, MinY 1 and MaxY 9.
                        annotation.MaxX = Highest_X;
                        annotation.MaxY = Highest_Y;
                        annotation.MinX = Lowest_X;
                        annotation.MinY = Lowest_Y;
                    }
                }
            }
            return annotation;
        }
    }
}
