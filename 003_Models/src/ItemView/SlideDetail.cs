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
        
        /// <summary>
        /// Copies every Slides field by hand, so a field added to Slides stays unset here until it
        /// is added to this list.
        /// </summary>
        public SlideDetail(Slides s)
        {
            Id = s.Id;
            ModifiedDate = s.ModifiedDate;
            CreatedDate = s.CreatedDate;
            UserId = s.UserId;
            MarkerType = s.MarkerType;
            MarkerTypeName = s.MarkerTypeName;
            MachineType = s.MachineType;
            SlideCode = s.SlideCode;
            Description = s.Description;
            CaseStudyId = s.CaseStudyId;
            FilePath = s.FilePath;
            ImagePath = s.ImagePath;
            KeyImageIds = s.KeyImageIds;
            IsMotic = s.IsMotic;
            FileName = s.FileName;
            FileSize = s.FileSize;
            FileType = s.FileType;
            Width = s.Width.HasValue==false? 0: s.Width;
            Height = s.Height.HasValue == false ? 0 : s.Height;
            XRes = s.XRes.HasValue == false ? 0 : s.XRes;
            YRes = s.YRes.HasValue == false ? 0 : s.YRes;
            // Null Vendor becomes an empty string, and null magnification becomes zero.
            Vendor = s.Vendor == null ? "" : s.Vendor;
            MaxMagnification = s.MaxMagnification.HasValue == false? 0: s.MaxMagnification;
            State = s.State;
            IsRead = s.IsRead;
            LabelPath = s.LabelPath;
            LabelThumbnailPath = s.LabelThumbnailPath;    

            // Null Width, Height, XRes and YRes are zeroed above, so the .Value reads below cannot
            // throw. Example: 40000 px at 0.25 per px over 1000 gives 10.
            RealWidth = Width.Value * (double)XRes.Value / 1000;
            RealHeight = Height.Value * (double)YRes.Value / 1000;
        }
    }
}
