using System.Collections.Generic;
using Models.Common;

namespace Models
{
    /// <summary>
    /// Specimens waiting to go into storage, kept sorted by year and order of their codes.
    /// </summary>
    public class StorageWaitTray : MongoObject
    {
        public List<SpecimenOnWaitTray> SpecimensOnWaitTray { get; set; }
    }
}
