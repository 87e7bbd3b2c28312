/*
 * Carries one pooled projectile. Fire resets the hit counters and sets the velocity; Disable,
 * invoked after lifeTime seconds, reports the counts through OnBulletComplete when tracking was
 * requested, then deactivates the bullet for reuse. OnTriggerEnter counts hits by layer and skips
 * roots tagged Dead.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

   public float speed;
	public float lifeTime;
   public delegate void BulletComplete (
		int numCollisionsPlayer,
		int numCollisionsFriendly,
		int numCollisionsEnemy,
		float sqrMagnitudeOfLastHit
	);
   public static event BulletComplete OnBulletComplete;
	private int collidedWithPlayer;
	private int playerLayer;
	private int collidedWithFriendly;
	private int friendlyLayer;
	private int collidedWithEnemy;
	private int enemyLayer;

	private Rigidbody rbody;

	private bool trackEvents;
	private int prevHitObjectID;
	private Vector3 startPosition;
	private Vector3 lastHitPosition;

	void Awake () {
		this.playerLayer    = LayerMask.NameToLayer("Player");
		this.friendlyLayer  = LayerMask.NameToLayer("Friendly");
		this.enemyLayer     = LayerMask.NameToLayer("Enemy");
		this.rbody = rigidbody;
	}

	public void Fire (Vector3 inheritedVelocity, bool fireEvents) {
		this.trackEvents         = fireEvents;
		// -1 marks that no hit has been recorded yet for this firing.
		this.prevHitObjectID     = -1;
		this.collidedWithEnemy   = 0;
		this.collidedWithFriendly = 0;
		this.collidedWithPlayer   = 0;
		this.startPosition       = this.rbody.position;
		this.rbody.velocity      = transform.forward * this.speed + inheritedVelocity;
		// Disable is invoked by name, so renaming that method stops bullets from expiring. A reused
		// bullet's earlier Disable is cancelled so that it cannot end the new shot early.
		CancelInvoke("Disable");
		Invoke("Disable", this.lifeTime);
	}

	void Disable () {
    	// The squared distance runs from the firing point to the last counted hit, and
    	// AchievementSystem compares it against squared meters.
    	if (trackEvents && OnBulletComplete != null)
    		OnBulletComplete(this.collidedWithPlayer, this.collidedWithFriendly, this.collidedWithEnemy, Vector3.SqrMagnitude(this.lastHitPosition - this.startPosition));
		gameObject.SetActive(false);
    }

	void OnTriggerEnter (Collider col) {
		if (this.trackEvents) {
		int           layer      = col.gameObject.layer;
		int           instanceID = col.transform.root.GetInstanceID();
		// Only the immediately previous root is remembered, so two colliders of one plane in a row
		// count once, but hitting A, then B, then A counts A twice.
		if (prevHitObjectID != instanceID && col.transform.root.tag != "Dead") {
			if (layer == this.playerLayer) {
				this.collidedWithPlayer++;
			} else if (layer == this.enemyLayer) {
				this.collidedWithEnemy++;
			} else if (layer == this.friendlyLayer) {
				this.collidedWithFriendly++;
			}
         	prevHitObjectID = instanceID;
				this.lastHitPosition = rbody.position;
				}
		}
	}
}
