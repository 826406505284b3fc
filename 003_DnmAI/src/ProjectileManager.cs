/*
 * Singleton holding projectile prefabs and a maximum height constant.
 */
using UnityEngine;

public class ProjectileManager : Singleton<ProjectileManager>
{
		public const float ProjectileMaxHeight = 3f;
	
        public GameObject[] projectilePrefabs;
}
