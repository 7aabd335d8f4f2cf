/*
 * Extends a Slides record with extra display fields. The constructor copies the source slide's
 * fields and replaces a missing width, height, resolution or magnification with 0 and a missing
 * vendor with an empty string. It then derives a real width and height from the pixel size and
 * resolution. Uploader, patient, hospital and assignment are left for callers to set.
 */
namespace Models.ItemView
{
    public class SlideDetail : Slides
    {
        public string Uploader { get; set; }
        public string Patient { get; set; }
        public string SourceHospital { get; set; }
        public double RealWidth { get; set; }
        public double RealHeight { get; set; }
        public bool IsAssigned { get; set; }
        
        public SlideDetail(Slides slide)
        {
            Id = slide.Id;
            ModifiedDate = slide.ModifiedDate;
            CreatedDate = slide.CreatedDate;
            UserId = slide.UserId;
            MarkerType = slide.MarkerType;
            MarkerTypeName = slide.MarkerTypeName;
            MachineType = slide.MachineType;
            SlideCode = slide.SlideCode;
            Description = slide.Description;
            CaseStudyId = slide.CaseStudyId;
            FilePath = slide.FilePath;
            ImagePath = slide.ImagePath;
            KeyImageIds = slide.KeyImageIds;
            IsMotic = slide.IsMotic;
            FileName = slide.FileName;
            FileSize = slide.FileSize;
            FileType = slide.FileType;
            // Defaulting these to 0 keeps the .Value reads at the end of the constructor from
            // throwing when the source has no size or resolution.
            Width = slide.Width.HasValue==false? 0: slide.Width;
            Height = slide.Height.HasValue == false ? 0 : slide.Height;
            XRes = slide.XRes.HasValue == false ? 0 : slide.XRes;
            YRes = slide.YRes.HasValue == false ? 0 : slide.YRes;
            Vendor = slide.Vendor == null ? "" : slide.Vendor;
            MaxMagnification = slide.MaxMagnification.HasValue == false? 0: slide.MaxMagnification;
            State = slide.State;
            IsRead = slide.IsRead;
            LabelPath = slide.LabelPath;
            LabelThumbnailPath = slide.LabelThumbnailPath;    

            // Pixels times resolution divided by 1000; for example, width 2000 with XRes 0.25
            // gives 0.5, and a slide with no width gives 0.
            RealWidth = Width.Value * (double)XRes.Value / 1000;
            RealHeight = Height.Value * (double)YRes.Value / 1000;
        }
    }
}
