/*
 * Turns a single barrel: each frame Update eases its yaw toward a desired angle and sets its pitch
 * directly. SetRotationLimit fixes a yaw window around the starting angle. Rotate converts a world
 * yaw to one relative to the parent, clamps it to that window and sets canAttackAngle. When the
 * barrel is outside the window, Update swings it back toward its starting yaw at half speed.
 * CanAttack combines the angle check with the fire-rate cooldown.
 */
using UnityEngine;

public class GunRotating : Gun {

    public float lastAttackTime = float.NegativeInfinity;

    private Vector2 RotationLimit;
    private float startY;
    private float desiredY;
    private float desiredX;
    private Transform parent;
    private Vector3 startForward;
    private Vector2 localLimits;
    private bool inverted = true;
    private bool canAttackAngle = true;


    private void Start() {
        desiredY = transform.localEulerAngles.y;
        startForward = transform.forward;
        parent = transform.parent;
    }

    private void Update() {
        if (desiredY != transform.localEulerAngles.y) {
            float to = 0f;
            if (canAttackAngle) {
                // Tracks the target at 300° per second. The return to startY below moves at 150°
                // per second.
                to = Mathf.MoveTowardsAngle(transform.localEulerAngles.y, desiredY, 300f * Time.deltaTime);
            } else {
                to = Mathf.MoveTowardsAngle(transform.localEulerAngles.y, startY, 150f * Time.deltaTime);
            }
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, to, transform.localEulerAngles.z);
        }

        // Pitch is not eased; it snaps to desiredX every frame.
        transform.localEulerAngles = new Vector3(desiredX, transform.localEulerAngles.y, transform.localEulerAngles.z);
    }

    public bool CanAttack(float fireRate) {
        // The comparison is strict, so a gun can fire again only after more than fireRate seconds
        // have passed.
        bool b = canAttackAngle && lastAttackTime + fireRate < Time.time;
        return (b);
    }

    public void SetRotationLimit(Vector2 limit) {
        localLimits = limit;
        startY = transform.localEulerAngles.y;

        //convert limit to angle offset (for left it's negative, so add)
        float xLimit = (startY > -0.01f && startY < 0.01f) ? 360f + limit.x : startY + limit.x;
        if (xLimit < 0f) {
            xLimit += 360f;
        }

        float yLimit = startY + limit.y;
        if (yLimit > 360f) {
            yLimit -= 360f;
        }

        //we calculate the min and max rotation limit
        RotationLimit = new Vector2(xLimit, yLimit);

        // Inverted marks a window that crosses 0/360, which Rotate then checks as two separate
        // ranges.
        inverted = RotationLimit.x > RotationLimit.y;
    }

    public void Rotate(float angleY, float angleX) {
        if (parent == null) {
            parent = transform.parent;
        }

        // Brings the yaw into (0, 360] relative to the parent.
        float y = angleY - parent.eulerAngles.y;
        if (y <= 0f) {
            y += 360f;
        }

        //could be > 360
        if (inverted) {
            if (y > RotationLimit.x) {
                desiredY = Mathf.Clamp(y, RotationLimit.x, 360f);
                // The checks are strict, so a yaw clamped onto either edge disables firing until
                // the target is back inside the window.
                canAttackAngle = desiredY > RotationLimit.x && desiredY < 360f;
            } else {
                desiredY = Mathf.Clamp(y, 0f, RotationLimit.y);
                canAttackAngle = desiredY > 0f && desiredY < RotationLimit.y;
            }
        } else {
            desiredY = Mathf.Clamp(y, RotationLimit.x, RotationLimit.y);
            canAttackAngle = desiredY > RotationLimit.x && desiredY < RotationLimit.y;
        }
        
        // Pitch is clamped with the same limit vector that was passed to SetRotationLimit.
        desiredX = Mathf.Clamp(angleX, localLimits.x, localLimits.y);
    }
}
