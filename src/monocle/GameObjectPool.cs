/*
 * Keeps reusable instances of a single prefab: idle ones sit deactivated in a stack, and
 * handed-out ones are tracked in a list until pushed back. Construction checks the prefab and
 * pre-creates the first instances with a fixed spawn position, rotation and parent. Pop takes from
 * the stack and grows it by one when it is empty, while Push, Recycle and DestroyAll move or
 * remove instances between the two collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace jalvabex.prirovex.monocle {
	public class GameObjectPool {
		public class GameObjectPoolOptions
		{
			public Vector3 position;
			public Quaternion rotation;
			public Transform parent;

			public GameObjectPoolOptions(Vector3 position, Quaternion rotation, Transform parent)
			{
				this.position = position;
				this.rotation = rotation;
				this.parent = parent;
			}
		}

		const int DEFAULT_CAPACITY = 3;
		const int DEFAULT_EXPAND_CAPACITY = 1;
		private GameObject prefab;
		private GameObjectPoolOptions options;
		private Stack<GameObject> pool;
		/// <summary>
		/// Instances currently handed out by Pop; Count is the sum of this list and the idle stack.
		/// </summary>
		private List<GameObject> pile;

		public int Count {
			get {
				return pool.Count + pile.Count;
			}
		}

		public int PoolCount {
			get {
				return pool.Count;
			}
		}

		public int PileCount {
			get {
				return pile.Count;
			}
		}

		public GameObjectPool (GameObject prefab, int capacity = DEFAULT_CAPACITY) {
			Init(prefab, capacity, Vector3.zero, Quaternion.identity, null);
		}

		public GameObjectPool (GameObject prefab, int capacity, Transform parent) {
			Init(prefab, capacity, Vector3.zero, Quaternion.identity, parent);
		}

		public GameObjectPool (GameObject prefab, int capacity, Vector3 position, Quaternion rotation) {
			Init(prefab, capacity, position, rotation, null);
		}

		public GameObjectPool (GameObject prefab, int capacity, Vector3 position, Quaternion rotation, Transform parent) {
			Init(prefab, capacity, position, rotation, parent);
		}

		private void Init (GameObject prefab, int capacity, Vector3 position, Quaternion rotation, Transform parent) {
			this.prefab = prefab;

			if (this.prefab == null)
			{
				throw new UnityException("You need to pass in a valid prefab when constructing a GameObjectPool.");
			}

			// A capacity of zero or less falls back to 3 instances.
			if (capacity < 1) {
				capacity = DEFAULT_CAPACITY;
			}

			// Options must exist before Expand so every instance spawns with these settings.
			options = new GameObjectPoolOptions(position, rotation, parent);
			pile = new List<GameObject>();
			Expand(capacity);
		}

		public void Expand (int amount) {
			if (amount < 1) {
				amount = DEFAULT_EXPAND_CAPACITY;
			}

			if (pool == null) {
				// Created on the first Expand, which Init triggers, and sized to that first
				// amount.
				pool = new Stack<GameObject>(amount);
			}

			if (options == null) {
				for (int i = 0; i < amount; i++) {
					pool.Push(GameObject.Instantiate(prefab));
					pool.Peek().SetActive(false);
				}
			} else {
				if (options.parent == null)
				{
					for (int i = 0; i < amount; i++) {
						pool.Push(GameObject.Instantiate(prefab, options.position, options.rotation));
						// Deactivated right after instantiation so idle instances stay hidden.
						pool.Peek().SetActive(false);
					}
				} else {
					for (int i = 0; i < amount; i++) {
						pool.Push(GameObject.Instantiate(prefab, options.position, options.rotation, options.parent));
						pool.Peek().SetActive(false);
					}
				}
			}
		}

		public void DestroyAll () {
			for (int i = 0; i < pile.Count; i++) {
				GameObject.Destroy(pile[i]);
			}

			// The count is read once because each Pop shrinks the stack during the loop.
			for (int i = 0, length = pool.Count; i < length; i++) {
				GameObject.Destroy(pool.Pop());
			}
			// Leaves an empty but usable pool; the next Pop creates a fresh instance.
			pile.Clear();
			pool.Clear();
		}

		public void Recycle () {
			for (int i = 0; i < pile.Count; i++) {
				pile[i].SetActive(false);
				pool.Push(pile[i]);
			}
			// Cleared only after the loop, since removing entries while indexing would skip items.
			pile.Clear();
		}

		public T Pop<T>(bool enableOnSpawn = true) where T : Component {

			// Every instance is cloned from the prefab, so checking the prefab decides the type
			// before anything leaves the pool.
			if (prefab.GetComponent<T>() is T)
			{
				return Pop(enableOnSpawn).GetComponent<T>();
			}
			else
			{
				throw new UnityException("Attempt to pop type " + typeof(T) + " from pool failed. Did you pass in the wrong argument?");
			}
		}

		public GameObject Pop (bool enableOnSpawn = true) {
			if (pool.Count == 0) {
				// An empty pool grows by just one instance, so Pop does not fail for lack of
				// stock.
				Expand(DEFAULT_EXPAND_CAPACITY);
			}

			GameObject poolItem = pool.Pop();
			pile.Add(poolItem);
			// Passing false hands out the instance still inactive, yet it counts as taken.
			poolItem.SetActive(enableOnSpawn);
			return poolItem;
		}

		public T Peek<T>() where T : Component {
			if (prefab.GetComponent<T>() is T)
			{
				return Peek().GetComponent<T>();
			}
			else
			{
				throw new UnityException("Attempt to peek type " + typeof(T) + " from pool failed. Did you pass in the wrong argument?");
			}
		}

		public GameObject Peek () {
			// Unlike Pop this does not expand, so an empty stack throws from Stack.Peek.
			return pool.Peek();
		}

		public void Push<T>(T poolItem) where T : Component {
			if (prefab.GetComponent<T>() is T)
			{
				Push(poolItem.gameObject);
			}
			else
			{
				throw new UnityException("Attempt to peek type " + typeof(T) + " from pool failed. Did you pass in the wrong argument?");
			}
		}

		public void Push(GameObject poolItem) {
			// Only an instance taken from this pool and not yet returned passes; pushing it twice
			// or pushing a foreign object throws.
			if (!pool.Contains(poolItem) && IsPoolMember(poolItem))
			{
				poolItem.SetActive(false);
				pool.Push(poolItem);
				pile.Remove(poolItem);
			}
			else
			{
				throw new UnityException("Attempt to push " + poolItem + " to the pool and failed. It's either not a member or already in the pool!");
			}
		}
		
		public bool IsPoolMember (GameObject item) {
			return pile.Contains(item) || pool.Contains(item);
		}
	}
}
