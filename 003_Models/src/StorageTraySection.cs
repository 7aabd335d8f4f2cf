/*
 * An ordered tray section, numbered by NumOrder, holding a StorageTrayItem list that starts empty.
 */
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{
    public class StorageTraySection : MongoObject
    {
        public int NumOrder { get; set; }
        public List<StorageTrayItem> StorageTrayItems = new List<StorageTrayItem>();
    }
}
