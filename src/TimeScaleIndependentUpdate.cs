using UnityEngine;

/// <summary>
/// Gives subclasses a deltaTime that goes on while Time.timeScale is 0, unless
/// pauseWhenGameIsPaused, which makes it follow game time. Subclasses overriding Update call
/// base.Update().
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour {

    public bool pauseWhenGameIsPaused;

    protected float deltaTime;

    protected virtual void Awake() {
    }

    protected virtual void Update() {
        deltaTime = pauseWhenGameIsPaused ? Time.deltaTime : Time.unscaledDeltaTime;
    }
}
