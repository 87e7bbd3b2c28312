/*
 * Preallocates numToSpawn inactive bullets in Start and hands them out round-robin through the
 * static FireBullet, which depends on the instance assigned in Start.
 */
using UnityEngine;

public class BulletPool : MonoBehaviour {

   public GameObject bulletPrefab;
   public int        numToSpawn;

   private Bullet[] bullets;
   private int      index;

   private static BulletPool instance;

   void Start () {
      instance = this;
      bullets  = new Bullet[numToSpawn];

      for (int i = 0; i < this.numToSpawn; i++) {
         GameObject obj = Instantiate(bulletPrefab) as GameObject;
         bullets[i]     = obj.GetComponent<Bullet>();
         bullets[i].gameObject.SetActive(false);
         bullets[i].transform.parent = this.transform;
      }

      index = 0;
   }

   public static void FireBullet (Vector3 position, Vector3 direction, Vector3 inheritedVelocity, bool fireEvents) {
      instance.InstanceFireBullet(position, direction, inheritedVelocity, fireEvents);
   }

   /// <summary>
   /// The next bullet is reused whether or not its lifeTime has passed; with numToSpawn of 50, the
   /// 51st shot reuses index 0.
   /// </summary>
   private void InstanceFireBullet (Vector3 position, Vector3 direction, Vector3 inheritedVelocity, bool fireEvents) {
      // Position and rotation are set before Fire, which reads rbody.position as the start point
      // and transform.forward as the direction.
      bullets[index].transform.position = position;
      bullets[index].transform.rotation = Quaternion.LookRotation(direction);
      bullets[index].gameObject.SetActive(true);
      bullets[index].Fire(inheritedVelocity, fireEvents);
      this.index += 1;
      if (this.index >= this.bullets.Length)
         this.index = 0;
   }
}
