/*
 * Drives a VideoPlayer from play, pause and stop controls and a seek slider, showing whichever of
 * the play or pause objects applies. Start subscribes to the prepare and end events and begins
 * preparing; the duration text is filled once preparation completes. While the video plays and the
 * slider is not held, Update writes the playback fraction and time. Releasing the slider seeks to
 * the chosen fraction.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using TMPro;

public class VideoPlayerController : MonoBehaviour
{
    [Header("Video")]
    public VideoPlayer videoPlayer;

    [Header("UI Objects")]
    public GameObject playObject;
    public GameObject pauseObject;

    [Header("Progress UI")]
    public Slider progressSlider;
    public TMP_Text currentTimeText;
    public TMP_Text durationText;

    private bool isDragging = false;

    void Start()
    {
        videoPlayer.prepareCompleted += OnVideoPrepared;
        videoPlayer.loopPointReached += OnVideoFinished;

        videoPlayer.Prepare();
        UpdatePlayPauseUI();
    }

    void Update()
    {
        // Waits for isPrepared so length is known, and skips updates while the slider is held so
        // they don't fight the user's drag.
        if (videoPlayer.isPrepared && videoPlayer.isPlaying && !isDragging)
        {
            // The fraction of the video played so far: 30 s of a 120 s video gives 0.25.
            progressSlider.value = (float)(videoPlayer.time / videoPlayer.length);
            currentTimeText.text = FormatTime(videoPlayer.time);
        }
    }

    // ▶ PLAY
    public void Play()
    {
        videoPlayer.Play();
        UpdatePlayPauseUI();
    }

    // ⏸ PAUSE
    public void Pause()
    {
        videoPlayer.Pause();
        UpdatePlayPauseUI();
    }

    // ⏹ STOP
    public void Stop()
    {
        videoPlayer.Stop();
        // The time is set back to 0 so the next Play starts from the beginning.
        videoPlayer.time = 0;
        progressSlider.value = 0;
        UpdatePlayPauseUI();
        currentTimeText.text = "00:00";
    }

    // 🔄 MOSTRAR SOLO EL BOTÓN CORRECTO
    void UpdatePlayPauseUI()
    {
        bool isPlaying = videoPlayer.isPlaying;

        playObject.SetActive(!isPlaying);
        pauseObject.SetActive(isPlaying);
    }

    // FIN DEL VIDEO
    void OnVideoFinished(VideoPlayer vp)
    {
        UpdatePlayPauseUI();
    }

    // SLIDER EVENTS
    public void OnSliderDown()
    {
        isDragging = true;
    }

    public void OnSliderUp()
    {
        isDragging = false;
        // Treats the slider as a 0 to 1 fraction: releasing it at 0.5 on a 120 s video seeks to 60
        // s.
        videoPlayer.time = progressSlider.value * videoPlayer.length;
    }

    void OnVideoPrepared(VideoPlayer vp)
    {
        durationText.text = FormatTime(vp.length);
        currentTimeText.text = "00:00";
    }

    string FormatTime(double time)
    {
        // Example: 125.7 s gives 02:05. Minutes are not wrapped into hours, so 3725 s shows as
        // 62:05.
        int minutes = Mathf.FloorToInt((float)time / 60);
        int seconds = Mathf.FloorToInt((float)time % 60);
        return $"{minutes:00}:{seconds:00}";
    }
}
