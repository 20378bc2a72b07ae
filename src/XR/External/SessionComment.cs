using System;
using UnityEngine;
using XR.Comments;

namespace XR.External
{
    /// <summary>
    /// A comment as the server keeps it: who wrote it and when, the component it is on and how it
    /// is placed there, its type and text, and where its author stood, all relative to the model's
    /// root. Its picture, audio or video is kept beside it on the server.
    /// </summary>
    public class SessionComment
    {
        public Guid Id { get; set; }
        public string ComponentInstanceId { get; set; }
        public string PlacementType { get; set; }
        public string Author { get; set; }
        public DateTime CreatedDate { get; set; }
        public CommentType CommentType { get; set; }
        public string Text { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 UserPosition { get; set; }
        public Vector3 UserRotation { get; set; }
    }
}
