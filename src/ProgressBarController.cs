/*
 * Shows level progress with a fill amount and a circle that slides from the start point toward the
 * end point, and labels the two levels involved. SetProgress uses the start-to-end offset captured
 * in Awake together with the current start position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour
{
    [SerializeField] private Transform _centerCircle;
    [SerializeField] private Transform _startPoint;
    [SerializeField] private Transform _endPoint;
    [SerializeField] private Image _frontProgressBar;
    [SerializeField] private TextMeshProUGUI _prevLevelNumber;
    [SerializeField] private TextMeshProUGUI _nextLevelNumber;

    private Vector3 _centerProgressVector;

    private void Awake()
    {
        _centerProgressVector = _endPoint.position - _startPoint.position;
    }

    public void InitWithLevelNumber(int levelNumber)
    {
        // Example: levelNumber 0 shows "1" and "2".
        _prevLevelNumber.text = (levelNumber + 1).ToString();
        _nextLevelNumber.text = (levelNumber + 2).ToString();
    }

    public void SetProgress(float progress)
    {
        progress = Mathf.Clamp01(progress);

        _frontProgressBar.fillAmount = progress;

        // Example: progress 0.5 puts the circle halfway along the offset; 1.5 is clamped to 1,
        // which puts it at the end point.
        _centerCircle.position = _centerProgressVector * progress + _startPoint.position;
    }
}
