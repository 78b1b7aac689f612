/*
 * Spins this object about its local up axis at rotationSpeed degrees per second, scaled by frame
 * time.
 */
using quarefen.jalrolix.commons.ui;
using UnityEngine;

namespace quarefen.jalrolix.commons.ui
{
    public class LoadingRotate : MonoBehaviour
    {
        [SerializeField] private float rotationSpeed;

        public void Update()
        {
            transform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
        }
    }
}
