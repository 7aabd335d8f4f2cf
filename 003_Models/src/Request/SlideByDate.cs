/*
 * Groups slide details under a single date.
 */
using System;
using System.Collections.Generic;
using Models.ItemView;

namespace Models.Request
{
    public class SlideByDate
    {
        public DateTime date { get; set; }

        public List<SlideDetail> listSlide { get; set; }

    }
}
