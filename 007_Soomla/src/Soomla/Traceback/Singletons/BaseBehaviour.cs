/*
 * Base MonoBehaviour that caches its Transform on first access and gives subclasses empty Awake,
 * Start and OnDestroy hooks to override.
 */
using UnityEngine;

namespace Soomla.Traceback.Singletons
{
    public abstract class BaseBehaviour : MonoBehaviour
    {
        private Transform cashedTransform;

        public Transform CachedTransform
        {
            get { return cashedTransform ?? (cashedTransform = transform); }
        }
        
        protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
		}
    }
}
