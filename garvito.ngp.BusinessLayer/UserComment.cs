/*
 * A user comment tied to a source, a storage and a time span. It records the author, the text,
 * begin, end and issue times, a boundary rectangle, a geometry string and an optional alert id.
 * The shorter constructors chain down to the full one and fill in the values they omit. Only
 * IsProtected and AlertId can change after construction.
 */
using System;
using System.Drawing;

namespace garvito.ngp.BusinessLayer
{
    public class UserComment
    {
        private Guid _id;
        private Guid _groupid;
        private bool _isProtected;
        private string _source;
        private string _storage;
        private string _user;
        private string _commentText;
        private DateTime _beginsAt;
        private DateTime _endsAt;
        private DateTime _issuedAt;
        private RectangleF _boundary;
        private string _geometry;
        private Guid _alertId;
        public Guid Id { get { return _id; } }
        public Guid GroupId { get { return _groupid; } }
        public bool IsProtected { get { return _isProtected; } set { _isProtected = value; } }
        public string Source { get { return _source; } }
        public string Storage { get { return _storage; } }
        public string User { get { return _user; } }
        public string CommentText { get { return _commentText; } }
        public DateTime BeginsAt { get { return _beginsAt; } }
        public DateTime EndsAt { get { return _endsAt; } }
        public DateTime IssuedAt { get { return _issuedAt; } }
        public RectangleF Boundary { get { return _boundary; } }
        public string Geometry { get { return _geometry; } }
        public Guid AlertId { get { return _alertId; } set { _alertId = value; } }

        public UserComment(Guid id, Guid groupId, string source, string storage, string user, string commentText, DateTime beginsAt, DateTime endsAt, DateTime issuedAt, RectangleF boundary, string geometry, Guid alertId = new Guid())
        {
            _id = id;
            _groupid = groupId;
            // Every new comment starts unprotected; the parameterless constructor gives the same
            // result through the bool default.
            _isProtected = false;
            _source = source;
            _storage = storage;
            _user = user;
            _commentText = commentText;
            _beginsAt = beginsAt;
            _endsAt = endsAt;
            _issuedAt = issuedAt;
            _boundary = boundary;
            _geometry = geometry;
            _alertId = alertId;
        }

        /// <summary>
        /// Chains through the constructors below: IssuedAt becomes the current UTC time, GroupId
        /// and AlertId become Guid.Empty, and Id becomes a new random Guid.
        /// </summary>
        public UserComment(string source, string storage, string user, string commentText, DateTime beginsAt, DateTime endsAt, RectangleF boundary, string geometry)
            : this(source, storage, user, commentText, beginsAt, endsAt, DateTime.UtcNow, boundary, geometry, new Guid())
        { }

        /// <summary>
        /// Generates a fresh random Id, so each comment built this way gets its own identifier.
        /// </summary>
        public UserComment(Guid groupId, string source, string storage, string user, string commentText, DateTime beginsAt, DateTime endsAt, DateTime issuedAt, RectangleF boundary, string geometry, Guid alertId = new Guid())
            : this(Guid.NewGuid(), groupId, source, storage, user, commentText, beginsAt, endsAt, issuedAt, boundary, geometry, alertId)
        { }

        /// <summary>
        /// Passes Guid.Empty as the group id, then relies on the constructor above for a random Id.
        /// </summary>
        public UserComment(string source, string storage, string user, string commentText, DateTime beginsAt, DateTime endsAt, DateTime issuedAt, RectangleF boundary, string geometry, Guid alertId = new Guid())
            : this(Guid.Empty, source, storage, user, commentText, beginsAt, endsAt, issuedAt, boundary, geometry, alertId)
        { }

        /// <summary>
        /// Leaves every field at its default: empty Guids, null strings, DateTime.MinValue times
        /// and an empty rectangle.
        /// </summary>
        public UserComment() { }
    }
}
