// The start program's scene code: builds in code the main scene, its prefabs and the four room scenes
// that the editor's scene files held, as the scripts in src/ expect them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using SmoothMoves;

public static class MainScene
{
	// Layers beyond ObjectManager's LAYER_* constants: bonuses, and the floor and doors of InputManager's tap mask.
	public const int LayerBonus = 13;
	public const int LayerFloor = 14;
	public const int LayerDoor = 15;

	/// <summary>Room i (0-based) sits at x = RoomSpacing * i, z = 0 (ObjectManager spawns enemies at (roomX, y, 0)).</summary>
	public const float RoomSpacing = 100f;

	static readonly string[] EffectIds = { "Help", "Respawn", "Revive", "Attack", "Multiplier" };

	// Door order and places follow ObjectManager.Direction (UP, LEFT, DOWN, RIGHT) and RoomManager's exits.
	static readonly Vector3[] DoorPlaces =
	{
		new Vector3(0, 0.5f, 40), new Vector3(-30, 0.5f, 0), new Vector3(0, 0.5f, -40), new Vector3(30, 0.5f, 0)
	};
	static readonly Vector3[] DoorSizes =
	{
		new Vector3(12, 1, 4), new Vector3(4, 1, 12), new Vector3(12, 1, 4), new Vector3(4, 1, 12)
	};

	public static void Build()
	{
		Engine.BeginScene();

		// GameManager object: the game state and save, with the service managers beside it.
		GameObject game = Make("GameManager", null, Vector3.zero);
		Add<GameManager>(game);
		Add<AdManager>(game);
		Add<AchievementManager>(game);
		Add<AnalyticsManager>(game);

		Add<ScoreManager>(Make("ScoreManager", null, Vector3.zero));
		Add<InputManager>(Make("InputManager", null, Vector3.zero));
		BuildAudio();
		BuildEffects();
		BuildSwarm();
		BuildObjects();
		BuildRooms();
		UiScene.Build();

		for (int i = 0; i < 4; i++)
		{
			int index = i;
			Engine.RegisterScene(RoomName(index), () => BuildRoom(index));
		}

		Engine.EndScene();
	}

	public static string RoomName(int index)
	{
		return "Room_0" + (index + 1);
	}

	#region Managers

	/// <summary>AudioManager with one AudioManagerSource child (and its AudioSource) per channel field, and GameAudio with blank clips.</summary>
	static void BuildAudio()
	{
		GameObject go = Make("AudioManager", null, Vector3.zero);
		AudioManager audio = Add<AudioManager>(go);
		foreach (FieldInfo f in typeof(AudioManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(AudioManagerSource))
			{
				GameObject channel = Make(f.Name, go.transform, Vector3.zero);
				AudioManagerSource source = Add<AudioManagerSource>(channel);
				source.audioSource = Add<AudioSource>(channel);
				f.SetValue(audio, source);
			}
		}

		GameObject sounds = Make("GameAudio", null, Vector3.zero);
		GameAudio gameAudio = Add<GameAudio>(sounds);
		foreach (FieldInfo f in typeof(GameAudio).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.FieldType == typeof(AudioFile))
			{
				((AudioFile)f.GetValue(gameAudio)).clip = new AudioClip(f.Name, 1f);
			}
			else if (f.FieldType == typeof(AudioGroup))
			{
				((AudioGroup)f.GetValue(gameAudio)).clipsAG = new AudioClip[] { new AudioClip(f.Name + "_1", 1f), new AudioClip(f.Name + "_2", 1f) };
			}
		}
	}

	/// <summary>EffectsManager with the groups the code plays; each loads a blank particle prefab "Prefabs/VFX/&lt;id&gt;".</summary>
	static void BuildEffects()
	{
		EffectsManager effects = Add<EffectsManager>(Make("EffectsManager", null, Vector3.zero));
		effects.levelVFX = new EffectsGroup[EffectIds.Length];
		for (int i = 0; i < EffectIds.Length; i++)
		{
			effects.levelVFX[i] = new EffectsGroup();
			effects.levelVFX[i].groupID = EffectIds[i];
			effects.levelVFX[i].location = EffectIds[i];

			GameObject prefab = Make("VFX_" + EffectIds[i], null, Vector3.zero);
			Add<ParticleSystem>(prefab);
			Engine.RegisterResource("Prefabs/VFX/" + EffectIds[i], Asset(prefab));
		}
	}

	/// <summary>SwarmManager with the globber and helper prefabs, the waypoint marker and the path materials.</summary>
	static void BuildSwarm()
	{
		GameObject go = Make("SwarmManager", null, Vector3.zero);
		SwarmManager swarm = Add<SwarmManager>(go);
		swarm.SwarmlingWaypoint = Bones("Waypoint", go.transform, Vector3.zero);
		swarm.pathMaterial = new Material("Path");
		swarm.trailMaterial = new Material("Trail");

		// Globber: body on the swarm layer, a wider detection area (layer 10) as a child.
		GameObject body = Make("SwarmBase", null, Vector3.zero, ObjectManager.LAYER_SWARM);
		SwarmBase swarmBase = Add<SwarmBase>(body);
		Add<Seeker>(body);
		Sphere(body, 1.5f);
		Sphere(Make("Area", body.transform, Vector3.zero, ObjectManager.LAYER_SWARMAREA), 10f);
		swarmBase.animBase = Bones("Anim", body.transform, Vector3.zero);
		swarm.SwarmBaseObj = Asset(body);

		// Helper: its own body and area colliders, which it switches itself.
		GameObject helper = Make("Swarmling", null, Vector3.zero, ObjectManager.LAYER_SWARM);
		Swarmling swarmling = Add<Swarmling>(helper);
		Add<Seeker>(helper);
		swarmling.colliderMain = Sphere(helper, 1f);
		swarmling.colliderArea = Sphere(Make("Area", helper.transform, Vector3.zero, ObjectManager.LAYER_SWARMAREA), 6f);
		swarmling.animBase = Bones("Anim", helper.transform, Vector3.zero);
		swarm.SwarmlingObj = Asset(helper);
	}

	/// <summary>ObjectManager with the pooled prefabs: pellet, enemy, chaser, power pellet and bonus.</summary>
	static void BuildObjects()
	{
		ObjectManager objects = Add<ObjectManager>(Make("ObjectManager", null, Vector3.zero));
		objects.PlayerStartPos = new Vector3(0, ObjectManager.HEIGHT_SWARM, -25);

		GameObject pellet = Make("Pellet", null, Vector3.zero, ObjectManager.LAYER_PELLET);
		Add<Pellet>(pellet).animBase = Bones("Anim", pellet.transform, Vector3.zero);
		Add<Seeker>(pellet);
		Sphere(pellet, 1f);
		objects.PelletObj = Asset(pellet);

		GameObject enemy = Make("Enemy", null, Vector3.zero, ObjectManager.LAYER_ENEMY);
		Enemy enemyScript = Add<Enemy>(enemy);
		Add<Seeker>(enemy);
		Sphere(enemy, 2f);
		enemyScript.animBase = Bones("Anim", enemy.transform, Vector3.zero);
		enemyScript.chaseVFX = Vfx("ChaseVFX", enemy.transform);
		objects.EnemyObj = Asset(enemy);

		GameObject chaser = Make("EnemyChaser", null, Vector3.zero, ObjectManager.LAYER_ENEMY);
		EnemyChaser chaserScript = Add<EnemyChaser>(chaser);
		Add<Seeker>(chaser);
		Sphere(chaser, 2.5f);
		chaserScript.animBase = Bones("Anim", chaser.transform, Vector3.zero);
		chaserScript.chaseTrail = Vfx("ChaseTrail", chaser.transform);
		chaserScript.chaseVFX = Vfx("ChaseVFX", chaser.transform);
		objects.EnemyChaserObj = Asset(chaser);

		GameObject power = Make("PowerPellet", null, Vector3.zero, LayerBonus);
		Add<PowerPellet>(power).animBase = Bones("Anim", power.transform, Vector3.zero);
		Sphere(power, 1.5f);
		objects.PowerPelletObj = Asset(power);

		GameObject bonus = Make("Bonus", null, Vector3.zero, LayerBonus);
		Add<Bonus>(bonus).animBase = Bones("Anim", bonus.transform, Vector3.zero);
		Add<Seeker>(bonus);
		Sphere(bonus, 1.5f);
		objects.BonusObj = Asset(bonus);
	}

	/// <summary>
	/// RoomManager: moved onto the current room by the code, so its children (doors, walls, arrows,
	/// spawner, the Main Camera) follow from room to room.
	/// </summary>
	static void BuildRooms()
	{
		GameObject go = Make("RoomManager", null, Vector3.zero);
		RoomManager rooms = Add<RoomManager>(go);
		Transform t = go.transform;

		GameObject cam = Make("Main Camera", t, new Vector3(0, 50, 7));
		cam.tag = "MainCamera";
		cam.transform.localRotation = Quaternion.Euler(90, 0, 0);
		Camera camera = Add<Camera>(cam);
		// UIManager sets the same size and place for a 480x800 screen once the save is loaded.
		camera.orthographicSize = 69f;

		rooms.pauseSplash = Art("PauseSplash", t);
		rooms.pauseSplash.enabled = false;
		rooms.wallLight = Art("WallLight", t);
		rooms.wallDark = Art("WallDark", t);
		rooms.wallDark.enabled = false;
		rooms.wallPower = Art("WallPower", t);
		rooms.wallPower.enabled = false;
		rooms.entryVFX = Vfx("EntryVFX", t);
		rooms.uiAnim = Bones("UIAnim", t, new Vector3(0, 1, 45));
		rooms.enemySpawner = Bones("EnemySpawner", t, new Vector3(0, ObjectManager.HEIGHT_SPAWNERS, 0));

		rooms.arrowMaterial = new Material("Arrows");
		rooms.arrowObjects = new Renderer[DoorPlaces.Length];
		rooms.doors = new Door[DoorPlaces.Length];
		for (int i = 0; i < DoorPlaces.Length; i++)
		{
			ObjectManager.Direction dir = (ObjectManager.Direction)i;
			GameObject doorObj = Make("Door_" + dir, t, DoorPlaces[i], LayerDoor);
			Box(doorObj, DoorSizes[i]).enabled = false;
			Door door = Add<Door>(doorObj);
			door.Direction = dir;
			door.WallLight = Art("WallLight", doorObj.transform);
			door.WallDark = Art("WallDark", doorObj.transform);
			door.WallDark.enabled = false;
			door.WallPower = Art("WallPower", doorObj.transform);
			door.WallPower.enabled = false;
			door.openVFX = Vfx("OpenVFX", doorObj.transform);
			door.animBase = Bones("Anim", doorObj.transform, Vector3.zero);
			rooms.doors[i] = door;

			Renderer arrow = Art("Arrow_" + dir, t);
			arrow.transform.localPosition = DoorPlaces[i] * 0.85f;
			arrow.enabled = false;
			rooms.arrowObjects[i] = arrow;
		}
	}

	#endregion

	#region Room scenes

	// Spawn tiles (room-relative) and where their pellets appear before walking onto the tile.
	static readonly Vector3[] TilePlaces =
	{
		new Vector3(-20, 0.2f, 30), new Vector3(20, 0.2f, 30), new Vector3(-20, 0.2f, -30),
		new Vector3(20, 0.2f, -30), new Vector3(-25, 0.2f, 5), new Vector3(25, 0.2f, 5)
	};
	static readonly Vector3[] TileTargets =
	{
		new Vector3(0, 0, 5), new Vector3(0, 0, 5), new Vector3(0, 0, -5),
		new Vector3(0, 0, -5), new Vector3(-4, 0, 0), new Vector3(4, 0, 0)
	};
	// Patterns: tile indices, pellet total, seconds to spawn them.
	static readonly int[][] PatternTiles = { new[] { 0, 1 }, new[] { 2, 3 }, new[] { 4, 5, 0, 3 } };
	static readonly int[] PatternTotals = { 6, 6, 8 };
	static readonly float[] PatternTimes = { 2f, 2f, 3f };

	/// <summary>
	/// Scene Room_0(index+1): the root named like the scene with Room, PatternManager and
	/// EnviroManager; room types in enum order (NORMAL, FAST, CHASER, ALL); a floor collider on the
	/// walkable layer a little wider than x +-30, z +-40 so the room edges stay walkable.
	/// </summary>
	static void BuildRoom(int index)
	{
		GameObject root = Make(RoomName(index), null, new Vector3(RoomSpacing * index, 0, 0));
		Transform t = root.transform;
		Room room = Add<Room>(root);
		room.roomType = (Room.RoomType)index;

		GameObject floor = Make("Floor", t, new Vector3(0, -0.5f, 0), LayerFloor);
		Box(floor, new Vector3(62, 1, 82));

		EnviroManager enviro = Add<EnviroManager>(root);
		enviro.pacingTubes = new BoneAnimation[0];
		enviro.pacingObjects = new BoneAnimation[0];
		enviro.floorLight = Art("FloorLight", t);
		enviro.floorDark = Art("FloorDark", t);
		enviro.floorDark.enabled = false;
		enviro.floorExit = Art("FloorExit", t);
		enviro.floorExit.enabled = false;
		room.enviroManager = enviro;

		PatternManager patterns = Add<PatternManager>(root);
		room.patternManager = patterns;
		SpawnTile[] tiles = new SpawnTile[TilePlaces.Length];
		for (int i = 0; i < tiles.Length; i++)
		{
			GameObject tileObj = Make("SpawnTile_" + i, t, TilePlaces[i]);
			tiles[i] = Add<SpawnTile>(tileObj);
			tiles[i].spawnTarget = TileTargets[i];
			tiles[i].animBase = Bones("Anim", tileObj.transform, Vector3.zero);
		}
		patterns.spawnPatterns = new List<SpawnPattern>();
		for (int p = 0; p < PatternTiles.Length; p++)
		{
			SpawnPattern pattern = new SpawnPattern();
			pattern.spawnTotal = PatternTotals[p];
			pattern.spawnTime = PatternTimes[p];
			pattern.spawnTiles = new List<SpawnTile>();
			foreach (int tile in PatternTiles[p])
			{
				pattern.spawnTiles.Add(tiles[tile]);
			}
			patterns.spawnPatterns.Add(pattern);
		}
		patterns.enemyZones = new List<EnemyZone>();
		foreach (Vector3 place in new[] { new Vector3(-15, 0, 20), new Vector3(15, 0, 20), new Vector3(-15, 0, -20), new Vector3(15, 0, -20) })
		{
			EnemyZone zone = new EnemyZone();
			zone.ZonePosition = place;
			zone.ZoneRadius = 8f;
			patterns.enemyZones.Add(zone);
		}
		// The power pellet's loop, relative to the room as PatternManager's gizmo draws it.
		patterns.powerPelletPoints = new List<Vector3>
		{
			new Vector3(-20, 0, -28), new Vector3(20, 0, -28), new Vector3(20, 0, 28), new Vector3(-20, 0, 28)
		};
	}

	#endregion

	#region Helpers

	static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = localPosition;
		return go;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	/// <summary>Makes a prefab of a built object (out of the scene, cloned by Instantiate).</summary>
	static GameObject Asset(GameObject go)
	{
		Engine.MakeAsset(go);
		return go;
	}

	/// <summary>A child holding SmoothMoves art: BoneAnimation with its Animation and renderer.</summary>
	internal static BoneAnimation Bones(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = Make(name, parent, localPosition, parent != null ? parent.gameObject.layer : 0);
		Add<Animation>(go);
		MeshRenderer renderer = Add<MeshRenderer>(go);
		BoneAnimation bones = Add<BoneAnimation>(go);
		bones.mRenderer = renderer;
		return bones;
	}

	static Renderer Art(string name, Transform parent)
	{
		return Add<MeshRenderer>(Make(name, parent, Vector3.zero, parent.gameObject.layer));
	}

	static ParticleSystem Vfx(string name, Transform parent)
	{
		return Add<ParticleSystem>(Make(name, parent, Vector3.zero, parent.gameObject.layer));
	}

	static SphereCollider Sphere(GameObject go, float radius)
	{
		SphereCollider sphere = Add<SphereCollider>(go);
		sphere.radius = radius;
		return sphere;
	}

	static BoxCollider Box(GameObject go, Vector3 size)
	{
		BoxCollider box = Add<BoxCollider>(go);
		box.size = size;
		return box;
	}

	#endregion
}
