/*
 * Enemy that asks its LevelController to create another enemy from it every SplitTimeout seconds
 * of real time. When an object whose name contains "Bullet" touches it, it asks the level to
 * remove it and destroys that object.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public float SplitTimeout = 5;

    public float T;

    public EnemyController Parent;

    LevelController Level;
    float _creationTime;

    /// <summary>
    /// Must be called before the first Update, since Update uses Level.
    /// </summary>
    public void Init(float creationTime, float t, LevelController level, EnemyController parent)
    {
        _creationTime = creationTime;
        Parent = parent;
        Level = level;
        T = t;
    }

    void Update()
    {
        if (Time.realtimeSinceStartup > _creationTime + SplitTimeout)
        {
            Level.CreateEnemy(this);
            // Resetting the timer gives one split per timeout period.
            _creationTime = Time.realtimeSinceStartup;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            Debug.DrawRay(contact.point, contact.normal, Color.white);
            // Checked per contact point, so several bullet contacts in one collision each call
            // RemoveEnemy.
            if (contact.otherCollider.gameObject.name.Contains("Bullet"))
            {
                Level.RemoveEnemy(this);
                Destroy(contact.otherCollider.gameObject);
            }
        }
    }
}
