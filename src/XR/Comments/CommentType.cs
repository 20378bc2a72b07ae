namespace XR.Comments
{
    /// <summary>
    /// What a comment holds: a picture of the screen, a video, an audio recording or text.
    /// </summary>
    public enum CommentType
    {
        Picture,
        Video,
        Audio,
        Text
    }
}
