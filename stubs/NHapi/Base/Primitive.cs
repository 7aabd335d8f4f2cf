// Stand-in for the nHapi library (HL7 v2), written for this project: HL7 date primitives.
using System;
using System.Globalization;

namespace NHapi.Base.Model.Primitive
{
    /// <summary>An HL7 date YYYY[MM[DD]]; a part that is absent reads 0.</summary>
    public class CommonDT : AbstractPrimitive
    {
        public int Year => Part(0, 4);
        public int Month => Part(4, 2);
        public int Day => Part(6, 2);

        protected int Part(int start, int length)
        {
            string v = Value;
            if (v == null)
            {
                return 0;
            }
            // The digits end at the fraction of second or the time zone offset.
            int end = v.IndexOfAny(new[] { '.', '+', '-' }, Math.Min(4, v.Length));
            if (end >= 0)
            {
                v = v.Substring(0, end);
            }
            if (v.Length < start + length)
            {
                return 0;
            }
            return int.Parse(v.Substring(start, length), NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>An HL7 date/time YYYY[MM[DD[HH[MM[SS[.S[S[S[S]]]]]]]]][+/-ZZZZ].</summary>
    public class CommonDTM : CommonDT
    {
        public int Hour => Part(8, 2);
        public int Minute => Part(10, 2);
        public int Second => Part(12, 2);

        public void SetLongDateWithFractionOfSecond(DateTime value)
        {
            Value = value.ToString("yyyyMMddHHmmss.ffff", CultureInfo.InvariantCulture);
        }
    }
}
