// Stand-in for PathologicalGames' PoolManager (this copy keeps SpawnPool and PrefabPool in the
// global namespace): a SpawnPool spawns instances of prefabs (Instantiate), keeps despawned ones
// inactive for reuse, and its PrefabPools can be swept of them.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>The spawn pools by name.</summary>
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}
}

/// <summary>The instances of one prefab: spawned (active) and despawned (inactive, for reuse).</summary>
public class PrefabPool
{
	public Transform prefab;
	public string _prefabName;
	/// <summary>Whether Sweep destroys the despawned instances.</summary>
	public bool cullDespawned = false;
	public SpawnPool spawnPool;

	internal readonly List<Transform> _spawned = new List<Transform>();
	internal readonly List<Transform> _despawned = new List<Transform>();

	public PrefabPool() { }

	public PrefabPool(Transform prefab)
	{
		this.prefab = prefab;
		_prefabName = prefab != null ? prefab.name : null;
	}

	public List<Transform> spawned { get { return new List<Transform>(_spawned); } }

	public List<Transform> despawned { get { return new List<Transform>(_despawned); } }

	public int totalCount { get { return _spawned.Count + _despawned.Count; } }

	internal Transform SpawnInstance()
	{
		Transform inst = null;
		while (_despawned.Count > 0 && inst == null)
		{
			inst = _despawned[0];
			_despawned.RemoveAt(0);
		}
		if (inst == null)
		{
			GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
			inst = go.transform;
			go.name = _prefabName + (totalCount + 1).ToString("#000");
			if (spawnPool != null) inst.parent = spawnPool.group;
		}
		_spawned.Add(inst);
		inst.gameObject.SetActive(true);
		return inst;
	}

	internal bool DespawnInstance(Transform inst)
	{
		if (!_spawned.Remove(inst)) return false;
		_despawned.Add(inst);
		inst.gameObject.SetActive(false);
		if (spawnPool != null) inst.parent = spawnPool.group;
		return true;
	}

	/// <summary>Destroys the despawned instances when cullDespawned is set.</summary>
	public void Sweep()
	{
		if (!cullDespawned) return;
		for (int i = 0; i < _despawned.Count; ++i)
			if (_despawned[i] != null) Object.Destroy(_despawned[i].gameObject);
		_despawned.Clear();
	}
}

public class SpawnPool : MonoBehaviour
{
	/// <summary>The prefabs of the pool by name.</summary>
	public class PrefabsDict : Dictionary<string, Transform> { }

	public string poolName = "";
	public bool dontDestroyOnLoad = false;

	public readonly PrefabsDict prefabs = new PrefabsDict();

	readonly List<PrefabPool> _prefabPools = new List<PrefabPool>();
	readonly List<PrefabPool> _pendingPools = new List<PrefabPool>();
	int _lockCount = 0;

	public Transform group { get { return transform; } }

	protected virtual void Awake()
	{
		if (dontDestroyOnLoad) Object.DontDestroyOnLoad(gameObject);
		if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "");
		PathologicalGames.PoolManager.Pools[poolName] = this;
	}

	protected virtual void OnDestroy()
	{
		PathologicalGames.PoolManager.Pools.Remove(poolName);
		_prefabPools.Clear();
		prefabs.Clear();
	}

	/// <summary>
	/// The list of prefab pools, kept from changing until UnlockPrefabPoolsRef (pools created
	/// meanwhile join it then).
	/// </summary>
	public List<PrefabPool> LockPrefabPoolsRef()
	{
		++_lockCount;
		return _prefabPools;
	}

	public void UnlockPrefabPoolsRef()
	{
		if (_lockCount > 0) --_lockCount;
		if (_lockCount == 0 && _pendingPools.Count > 0)
		{
			_prefabPools.AddRange(_pendingPools);
			_pendingPools.Clear();
		}
	}

	public PrefabPool GetPrefabPool(Transform prefab)
	{
		for (int i = 0; i < _prefabPools.Count; ++i)
			if (_prefabPools[i].prefab == prefab) return _prefabPools[i];
		for (int i = 0; i < _pendingPools.Count; ++i)
			if (_pendingPools[i].prefab == prefab) return _pendingPools[i];
		return null;
	}

	public void CreatePrefabPool(PrefabPool prefabPool)
	{
		prefabPool.spawnPool = this;
		if (string.IsNullOrEmpty(prefabPool._prefabName) && prefabPool.prefab != null) prefabPool._prefabName = prefabPool.prefab.name;
		if (_lockCount > 0) _pendingPools.Add(prefabPool);
		else _prefabPools.Add(prefabPool);
		if (!string.IsNullOrEmpty(prefabPool._prefabName)) prefabs[prefabPool._prefabName] = prefabPool.prefab;
	}

	/// <summary>An active instance of the prefab (a reused despawned one, or a new copy), with the prefab's pool.</summary>
	public Transform Spawn(Transform prefab, ref PrefabPool prefabPool)
	{
		if (prefab == null) return null;
		prefabPool = GetPrefabPool(prefab);
		if (prefabPool == null)
		{
			prefabPool = new PrefabPool(prefab);
			CreatePrefabPool(prefabPool);
		}
		return prefabPool.SpawnInstance();
	}

	/// <summary>Same as Spawn(prefab, ref pool); the instance goes under parent when one is given.</summary>
	public Transform Spawn(Transform prefab, out PrefabPool prefabPool, Transform parent = null)
	{
		prefabPool = null;
		Transform inst = Spawn(prefab, ref prefabPool);
		if (inst != null && parent != null) inst.parent = parent;
		return inst;
	}

	public Transform Spawn(Transform prefab)
	{
		PrefabPool pool = null;
		return Spawn(prefab, ref pool);
	}

	/// <summary>Makes the instance inactive and keeps it for reuse.</summary>
	public void Despawn(Transform instance)
	{
		if (instance == null) return;
		for (int i = 0; i < _prefabPools.Count; ++i)
			if (_prefabPools[i].DespawnInstance(instance)) return;
		for (int i = 0; i < _pendingPools.Count; ++i)
			if (_pendingPools[i].DespawnInstance(instance)) return;
		Debug.LogError(string.Format("SpawnPool {0}: {1} has not been spawned by this pool.", poolName, instance.name));
	}

	/// <summary>
	/// Drops the prefab pools that have no spawned instance (destroying their despawned ones and
	/// forgetting their prefabs), except those whose prefab name is in keep (this copy's addition).
	/// </summary>
	public void TrimUnusedPools(IEnumerable<string> keep = null)
	{
		if (_lockCount > 0) return;
		HashSet<string> kept = keep != null ? new HashSet<string>(keep) : null;
		for (int i = _prefabPools.Count - 1; i >= 0; --i)
		{
			PrefabPool pp = _prefabPools[i];
			if (pp._spawned.Count > 0) continue;
			if (kept != null && pp._prefabName != null && kept.Contains(pp._prefabName)) continue;
			for (int j = 0; j < pp._despawned.Count; ++j)
				if (pp._despawned[j] != null) Object.Destroy(pp._despawned[j].gameObject);
			pp._despawned.Clear();
			_prefabPools.RemoveAt(i);
			if (pp._prefabName != null) prefabs.Remove(pp._prefabName);
		}
	}

	public bool IsSpawned(Transform instance)
	{
		for (int i = 0; i < _prefabPools.Count; ++i)
			if (_prefabPools[i]._spawned.Contains(instance)) return true;
		return false;
	}
}
