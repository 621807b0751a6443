/*
 * Plain data holder with string identifiers, photo, nickname and a list of singer names, all
 * freely settable.
 */
using System.Collections.Generic;

namespace AlleTo
{
    public class GeneInfo
    {
        public string GeneID { get; set; }
        public string Photo { get; set; }
        public string NickName { get; set; }
        public string UserID { get; set; }
        public List<string> SingerName { get; set; }
        public string RadioID { get; set; }
        public GeneInfo()
        {
            // Starts empty, so callers can add names without a null check.
            SingerName = new List<string>();
        }
    }
}
