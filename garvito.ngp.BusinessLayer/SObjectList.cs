/*
 * Named list record keyed by a string id, with a timestamp and minimal score; the parameterless
 * constructor gives empty strings, DateTime.MinValue and 0.0.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class SObjectList
    {

        public String Id;
        public String Name;
        public DateTime Timestamp;
        public double MinimalScore;

        public SObjectList()
        {
            Id = String.Empty;
            Name = String.Empty;
            Timestamp = DateTime.MinValue;
            MinimalScore = 0.0;
        }

        /// <summary>
        /// Stores all four values as given, including a null id or name.
        /// </summary>
        public SObjectList(String id, string name, DateTime timestamp, double minimalScore)
        {
            Id = id;
            Name = name;
            Timestamp = timestamp;
            MinimalScore = minimalScore;
        }
        
    }
}
