/// <summary>
/// Declares onVideoFinish, the one method every implementing class must provide.
/// </summary>
public interface VideoCallBack {
    void onVideoFinish();
}
