// Stand-in for UnityEngine.Video: a player that keeps its clip's time. Prepare finishes on the next frame;
// while playing, time follows scaled time, and the end stops playback and raises loopPointReached.
namespace UnityEngine.Video
{
    /// <summary>
    /// A clip is only its length in seconds here.
    /// </summary>
    public sealed class VideoClip : Object
    {
        public double length;
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoClip clip;
        private bool preparing;

        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public double length => clip != null ? clip.length : 0;

        public void Prepare() => preparing = !isPrepared;

        public void Play()
        {
            if (!isPrepared) preparing = true;
            isPlaying = true;
        }

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }

        private void Update()
        {
            if (preparing)
            {
                preparing = false;
                isPrepared = clip != null;
                if (isPrepared) prepareCompleted?.Invoke(this);
            }
            if (!isPlaying || !isPrepared) return;
            time += Time.deltaTime;
            if (time < length) return;
            time = length;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
