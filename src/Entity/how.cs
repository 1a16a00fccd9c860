using System;
using System.Collections.Generic;

namespace AutoAstro.Entity
{
    //   Imaging setup: a name and the filters it shoots through

    class how
    {
        public Int64 id;
        public String name;
        public List<String> filters = new List<String>();

        // The filters as the one string stored in column filters, for example "L,R,G,B".
        public String getStringFromFilters()
        {
            return String.Join(",", filters);
        }

        public void getFiltersFromString(String s)
        {
            filters = new List<String>(s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
