/*
 * List and face records. SOnlineList holds a list's id, name, timestamp and minimal score, and
 * SFaceList and SLPRList derive from it. SFace describes one face entry. The parameterless
 * constructors fill in Guid.Empty, empty strings, DateTime.MinValue and zero.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class SOnlineList
    {
        public Guid Id;
        public string Name;
        public DateTime Timestamp;
        public double MinimalScore;

        public SOnlineList()
        {
            Id = Guid.Empty;
            Name = string.Empty;
            Timestamp = DateTime.MinValue;
            MinimalScore = 0.0;
        }

        /// <summary>
        /// Leaves MinimalScore at 0.0.
        /// </summary>
        public SOnlineList(Guid id, string name, DateTime timestamp)
        {
            Id = id;
            Name = name;
            Timestamp = timestamp;
            MinimalScore = 0.0;
        }

        public SOnlineList(Guid id, string name, DateTime timestamp, double minimalScore)
        {
            Id = id;
            Name = name;
            Timestamp = timestamp;
            MinimalScore = minimalScore;
        }
    }

    public class SFaceList : SOnlineList
    {
        public SFaceList() {}

        public SFaceList(Guid id, string name, DateTime timestamp, double minimalScore)
            : base(id, name, timestamp, minimalScore)
        {
        }
    }

    /// <summary>
    /// SLPRList offers only the three-value base constructor and the parameterless one, so its
    /// MinimalScore always starts at 0.0.
    /// </summary>
    public class SLPRList : SOnlineList
    {
        public SLPRList() {}

        public SLPRList(Guid id, string name, DateTime timestamp)
            : base(id, name, timestamp)
        {
        }
    }

    public class SFace
    {
        public Guid Id;
        public string Name;
        public string Description;
        public uint Age;
        public DetectorEventDetails.EGender Gender;
        /// <summary>
        /// No constructor sets Title, Comment, FullName, Department or SubComment, so they start
        /// null even in a parameterless SFace.
        /// </summary>
        public string Title;
        public string Comment;
        public string FullName;
        public string Department;
        public string SubComment;

        public SFace()
            : this(Guid.Empty, string.Empty, string.Empty, 0, DetectorEventDetails.EGender.EG_Unknown)
        {
        }

        public SFace(Guid id, string name, string description, uint age, DetectorEventDetails.EGender gender)
        {
            Id = id;
            Name = name;
            Description = description;
            Age = age;
            Gender = gender;
        }
    }
}
