using System;

namespace XR.Comments
{
    /// <summary>
    /// The model and experience a session's comments were made on; no model when none is known.
    /// </summary>
    public class CommentedModelResult
    {
        public Guid modelId;
        public string experienceName;
    }
}
