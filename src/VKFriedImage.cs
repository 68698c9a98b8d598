/// <summary>
/// Pairs a Texture2D image with a long user id.
/// </summary>
public class VKFriedImage {
    public UnityEngine.Texture2D Img;
    public long VKUserId;
}
