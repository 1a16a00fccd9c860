using System;
using System.Collections.Generic;
using System.Text;

namespace AutoAstro.Entity
{
    //   Target to image, with the setups to use and the conditions to image it under

    class task
    {
        public Int64 id;
        public int priority;
        public String obj;
        public String ra;
        public String dec;
        public List<how> how = new List<how>();
        public int moonDegree;
        public int moonFrom;
        public int moonTill;
        public int whenDegree;
        public int whenCulmHour;
        public String whenCulmDirection;
        public String note;
        public String moon;
        public int hours;

        // The ids of the linked setups as stored in column how, for example "3,7,".
        public String getHowIds()
        {
            StringBuilder ids = new StringBuilder();
            foreach (how h in how)
            {
                ids.Append(h.id).Append(',');
            }
            return ids.ToString();
        }
    }
}
