using UnityEngine;

/// <summary>
/// While enabled, moves the element back and forth between where it started and Offset from
/// there (unscaled time), to draw the eye; disabling puts it back.
/// </summary>
public class UIAnimationPosition : MonoBehaviour
{
    public Vector3 Offset = new Vector3(0f, 10f, 0f);
    public float Duration = 0.5f;

    protected Vector3 _start;
    protected bool _hasStart;
    protected float _time;

    protected virtual void OnEnable()
    {
        if (!_hasStart)
        {
            _start = transform.localPosition;
            _hasStart = true;
        }
        _time = 0f;
    }

    protected virtual void Update()
    {
        _time += Time.unscaledDeltaTime;
        transform.localPosition = _start + Offset * Mathf.PingPong(_time / Mathf.Max(Duration, 0.01f), 1f);
    }

    protected virtual void OnDisable()
    {
        if (_hasStart)
        {
            transform.localPosition = _start;
        }
    }
}
