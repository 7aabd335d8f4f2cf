/*
 * Stores an existing storage collection for a required duration, ExpireTime counted in TimeUnit,
 * with optional files and item ids.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request.Storage
{
    public class StoreStorageCollection
    {
        public string StorageCollectionId { get; set; }
        [Required]
        public int ExpireTime { get; set; }
        [Required]
        public TimeUnit TimeUnit { get; set; }

        public List<string> Files { get; set; }
        public List<string> ItemIds { get; set; }
    }
}
