/*
 * A shell that, from Awake on, moves straight toward the position StationBody had at that moment,
 * at movementSpeed units per second. Hitting the station deals 0.5 damage and hitting a Saver
 * shield damages the shield. Either way it spawns an explosion that lives two seconds and then
 * destroys itself.
 */
using UnityEngine;
namespace SpaceShooter{
    public class EnemyMBShellController : MonoBehaviour{
        [SerializeField] private GameObject explosionPrefab;
        private Rigidbody2D _rigidBody2D;
        private Vector2 _target;

        [SerializeField] private float movementSpeed = 3.8f;
        private float _damage = 0.5f;
        
        private void Awake() {
            _target = GameObject.Find("StationBody").transform.position;
        }

        private void Update() {
            // Assigning a Vector2 result sets z to 0.
            transform.position =
                Vector2.MoveTowards(transform.position, _target, Time.deltaTime * movementSpeed);
        }

        private void OnTriggerEnter2D(Collider2D other){
            if (other.tag == "Station"){
                StationHandler.instance.MakeDamage(_damage);
                DestroyShell();
            } else if (other.tag == "Saver") {
                DestroyShell();
                other.GetComponent<ShieldController>().GetDamage();
            }
        }

        private void DestroyShell() {
            GameObject explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
            Destroy(explosion, 2.0f);
            Destroy(gameObject);
        }
    }
}
