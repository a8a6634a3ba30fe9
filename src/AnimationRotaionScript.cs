/*
 * Picks one of eight directional movement clips from the angle of a mouse vector and plays it.
 * When movement is near zero, the clip is held frozen on its first frame. UpdateAnimation sorts
 * the angle into a 45-degree band and passes the clip name and movement to ChangeAnimation.
 * ChangeAnimation remembers the current clip, so a moving call crossfades only when the clip
 * changes.
 */
using UnityEngine;

public class AnimationRotaionScript : MonoBehaviour
{
    private Animator animator;
    private string currentAnimation = " ";

    private void Start()
    {
        animator = gameObject.GetComponent<Animator>();

        Debug.Log("Animator component: " + (animator != null ? "Found" : "Not found"));

        if (animator != null)
        {
            // A zero direction takes the idle path in ChangeAnimation, so the game starts on the
            // down-facing clip held still.
            ChangeAnimation("Movement_Down", Vector2.zero, 0f);
        }
    }

    public void UpdateAnimation(Vector2 Direction, Vector2 Mouse)
    {
        // Atan2 gives -180 to 180 degrees, and a zero Mouse gives 0, which picks Right. For
        // example, Mouse (1, 1) gives 45, which lands in the UpRight band of 22.5 to 67.5.
        float angle = Mathf.Atan2(Mouse.y, Mouse.x) * Mathf.Rad2Deg;

        if (angle > -22.5f && angle <= 22.5f)
        {
            ChangeAnimation("Movement_Right", Direction);
        }
        else if (angle > 22.5f && angle <= 67.5f)
        {
            ChangeAnimation("Movement_UpRight", Direction);
        }
        else if (angle > 67.5f && angle <= 112.5f)
        {
            ChangeAnimation("Movement_Up", Direction);
        }
        else if (angle > 112.5f && angle <= 157.5f)
        {
            ChangeAnimation("Movement_UpLeft", Direction);
        }
        else if ((angle > 157.5f && angle <= 180f) || (angle >= -180f && angle <= -157.5f))
        {
            // The Left band wraps across plus and minus 180, so it is tested as two ranges.
            ChangeAnimation("Movement_Left", Direction);
        }
        else if (angle > -157.5f && angle <= -112.5f)
        {
            ChangeAnimation("Movement_DownLeft", Direction);
        }
        else if (angle > -112.5f && angle <= -67.5f)
        {
            ChangeAnimation("Movement_Down", Direction);
        }
        else if (angle > -67.5f && angle <= -22.5f)
        {
            ChangeAnimation("Movement_DownRight", Direction);
        }

        Debug.DrawRay(transform.position, Mouse * 2, Color.red);
    }

    public void ChangeAnimation(string animationName, Vector2 Direction, float crossvlalue = 0.2f)
    {
        // Below 0.1 the clip restarts at normalized time 0 with speed 0, holding its first frame.
        // Recording the name means a later move on the same clip skips the crossfade and simply
        // resumes.
        if (Direction.magnitude < 0.1f)
        {
            animator.Play(animationName, 0, 0);
            animator.speed = 0;
            currentAnimation = animationName;
            return;
        }

        if (currentAnimation != animationName)
        {
            animator.CrossFade(animationName, crossvlalue);
            currentAnimation = animationName;
        }
        // Speed is reset on every moving call because the idle path set it to zero.
        animator.speed = 1;
    }
}
