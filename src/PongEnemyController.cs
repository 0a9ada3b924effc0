/*
 * Moves an enemy in a straight line with iTween and destroys it once it leaves the rectangle
 * spanned by its four spawn points. FallDown stops the move, disables the collider and bubbles and
 * fires the "Fall" trigger; KillAfterFall destroys it afterwards. Both falling and leaving the
 * bounds report the lane to the MainGameManager in gm, which must be assigned first.
 */
using UnityEngine;
using System.Collections;

public class PongEnemyController : MonoBehaviour
{
    /// <summary>
    /// Naming the tween lets FallDown stop exactly this move.
    /// </summary>
    private const string kMoveActionName = "MoveTruck";

    public Vector3 fromPoint;
    public Vector3 toPoint;
    public int lane;

    [Header ("Spawn points")]
    public Transform upLeftSpawnPoint;
    public Transform downLeftSpawnPoint;

    public Transform upRightSpawnPoint;
    public Transform downRightSpawnPoint;

    [HideInInspector] public MainGameManager gm;

    bool _leaving;

    void Update ()
    {
        // The bounds use the outermost spawn point on each side; for example, right spawn points
        // at x 8 and 9 put the right edge at 9.
        if ((transform.position.x > Mathf.Max(upRightSpawnPoint.position.x, downRightSpawnPoint.position.x)) ||
            (transform.position.x < Mathf.Min(upLeftSpawnPoint.position.x, downLeftSpawnPoint.position.x)) ||
            (transform.position.y > Mathf.Max(upRightSpawnPoint.position.y, upLeftSpawnPoint.position.y)) ||
            (transform.position.y < Mathf.Min(downLeftSpawnPoint.position.y, downRightSpawnPoint.position.y)))
        {
            Transform smoke = transform.Find("BigSmokeParticle");

            // A fallen enemy detaches its smoke first so the particles outlive the Destroy below.
            if (_leaving && (smoke != null))
                smoke.parent = null;

            NotifyEnemyGone();
            Destroy(gameObject);
        }
    }

    public void FallDown()
    {
        _leaving = true;
        transform.Find("BubblesPart").gameObject.SetActive(false);
        GetComponent<Collider2D>().enabled = false;
        iTween.StopByName(gameObject, kMoveActionName);
        NotifyEnemyGone();
        GetComponent<Animator>().SetTrigger("Fall");
    }

    public void KillAfterFall()
    {
        Destroy(gameObject);
    }

    public void MoveFromTo(Vector3 fromPoint, Vector3 toPoint, float moveTime, bool checkRotation = true)
    {
        // The object is turned 180 degrees about y when it travels right; the parameters shadow
        // the fields, hence this.
        if (checkRotation && (fromPoint.x < toPoint.x))
        {
            transform.Rotate(0f, -180f, 0f);
        }

        this.fromPoint = fromPoint;
        this.toPoint = toPoint;

        transform.position = fromPoint;

        // Linear easing gives a constant speed of distance / moveTime.
        Hashtable ht = iTween.Hash("position", toPoint, "time", moveTime, "easetype", iTween.EaseType.linear, "name", kMoveActionName);

        iTween.MoveTo(gameObject, ht);
    }

    void NotifyEnemyGone()
    {
        gm.EnemyGone(lane);
    }
}
