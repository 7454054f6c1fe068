using UnityEngine;

/// <summary>
/// A creature: it walks by itself inside its stage's bounds and follows the touch that holds it;
/// dropping it raises SubjectPlaced, on which its stage merges or pushes the neighbours away.
/// </summary>
public class Subject : MonoBehaviour
{
    public SubjectPrototype prot;
    /// <summary>
    /// The stage's area in the stage's local space.
    /// </summary>
    public Bounds containingStageBounds;

    private float walkSpeed = 0.5f, moveAwaySpeed = 3f, slowDownRate = 4f;
    private float speed;
    private Vector2 dir;
    private float timeToTurn;
    private bool isMoving = true, isHeld;

    void OnEnable()
    {
        EventManager.GrabSubject += HandleGrab;
        EventManager.MoveSubject += HandleMove;
        EventManager.ReleaseSubject += HandleRelease;
    }

    void OnDisable()
    {
        EventManager.GrabSubject -= HandleGrab;
        EventManager.MoveSubject -= HandleMove;
        EventManager.ReleaseSubject -= HandleRelease;
    }

    void Start()
    {
        speed = walkSpeed;
    }

    void Update()
    {
        // Lower creatures get a higher sorting order so they draw in front, as Poop does.
        GetSprite().sortingOrder = -(Mathf.FloorToInt(transform.localPosition.y * 1000));
        if (!isMoving || isHeld) return;

        timeToTurn -= Time.deltaTime;
        if (timeToTurn <= 0)
        {
            SetNewDir(new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
        }
        // A push slows back down to the walking speed.
        speed = Mathf.MoveTowards(speed, walkSpeed, slowDownRate * Time.deltaTime);

        Vector3 pos = transform.localPosition + (Vector3)(dir * (speed * Time.deltaTime));
        // Turns back at the edges of the stage's area.
        if (pos.x < containingStageBounds.min.x || pos.x > containingStageBounds.max.x) dir.x = -dir.x;
        if (pos.y < containingStageBounds.min.y || pos.y > containingStageBounds.max.y) dir.y = -dir.y;
        pos.x = Mathf.Clamp(pos.x, containingStageBounds.min.x, containingStageBounds.max.x);
        pos.y = Mathf.Clamp(pos.y, containingStageBounds.min.y, containingStageBounds.max.y);
        transform.localPosition = pos;
    }

    public SpriteRenderer GetSprite()
    {
        return GetComponent<SpriteRenderer>();
    }

    public void SetNewDir(Vector2 pDir)
    {
        dir = pDir.normalized;
        timeToTurn = Random.Range(2f, 5f);
    }

    public void SetMoveAwaySpeed()
    {
        speed = moveAwaySpeed;
    }

    /// <summary>
    /// Stops it for good; the merger moves it from here on.
    /// </summary>
    public void DisableMoving()
    {
        isMoving = false;
    }

    void HandleGrab(Subject pSubj, Vector3 pPos)
    {
        if (pSubj != this) return;
        isHeld = true;
        SoundManager.PlaySound(SoundEventType.CatPickup);
    }

    void HandleMove(Subject pSubj, Vector3 pPos)
    {
        if (pSubj != this) return;
        transform.position = new Vector3(pPos.x, pPos.y, transform.position.z);
    }

    void HandleRelease(Subject pSubj, Vector3 pPos)
    {
        if (pSubj != this) return;
        isHeld = false;
        transform.position = new Vector3(pPos.x, pPos.y, transform.position.z);
        SoundManager.PlaySound(SoundEventType.CatDrop);
        EventManager.RaiseSubjectPlaced(this);
    }
}
