using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using static SceneKit;

// The endless tracks (a race track's car, camera and GUI on straight roads spawned ahead, checkpoints that extend the time and
// AI traffic in lanes) and the AI traffic and race opponent of the race tracks that have them.
public static partial class Scenes {
	// Layer of cars and obstacles that AI cars look ahead for.
	const int CarLayer = 9;

	static partial void RegisterEndless() {
		foreach(string level in Levels.levelNames.Where(l => l.StartsWith("Endless_"))) {
			EngineHost.RegisterScene(level, () => Endless(level));
		}
		commands["traffic"] = arg => Traffic();
	}

	// Each road is an x with its driving direction; lanes lie around it.
	private static void Endless(string level) {
		Track(level);
		float[] roads = level.Contains("3Lane") ? new[] { 0f } : level.Contains("2Lane") ? new[] { 6f, -2f } : new[] { 4f, 0f };
		bool[] directions = level.Contains("3Lane") ? new[] { true } : new[] { true, false };

		GameObject blocks = Root("Terrain Blocks");
		SpawnTerrainBlocksEndless spawner = blocks.AddComponent<SpawnTerrainBlocksEndless>();
		spawner.terrainBlocksPrefabs = new[] { Block("Block Open", false), Block("Block Roadworks", true) };
		for(int z = 0; z <= 600; z += 300) {
			GameObject block = (GameObject)Object.Instantiate(spawner.terrainBlocksPrefabs[z == 600 ? 1 : 0], new Vector3(0, 0, z), Quaternion.identity);
			block.name = "Block " + z;
		}

		GameObject checkPoint = Root("CheckPoint");
		BoxCollider gate = checkPoint.AddComponent<BoxCollider>();
		gate.isTrigger = true;
		gate.size = new Vector3(40, 6, 2);
		checkPoint.AddComponent<CheckPointScript>();
		checkPoint.AddComponent<AudioSource>().clip = new AudioClip("CheckPoint", 1f);
		Resources.Register("EndlessCheckPoint", checkPoint);
		Root("CheckPoints").AddComponent<CheckPointSpawnHandlerEndless>().checkPointPrefab = checkPoint;

		AISpawnHandlerEndless traffic = Root("AI Spawner").AddComponent<AISpawnHandlerEndless>();
		traffic.aiPathRoots = roads;
		traffic.aiRootsDrivingDirection = directions;
		traffic.aiCarsToUse = new[] { AICar("AI_Sedan"), AICar("AI_Truck"), AICar("AI_Van") };
	}

	// Prints the player's car, the online opponents' cars (with their owners) and each car on the road (traffic and opponent): place,
	// heading and speed.
	private static void Traffic() {
		foreach(GameObject car in new[] { "Player", "NetworkCar", "AICar" }.SelectMany(GameObject.FindGameObjectsWithTag)) {
			Vector3 p = car.transform.position;
			Rigidbody body = car.GetComponent<Rigidbody>();
			PhotonView view = car.GetComponent<PhotonView>();
			string owner = view != null && view.owner != null ? " of " + view.owner.name : string.Empty;
			Host.output(string.Format(CultureInfo.InvariantCulture, "{0}{1}: at {2:F0},{3:F0} heading {4:F0} speed {5:F0} km/h", car.name, owner, p.x, p.z,
				car.transform.eulerAngles.y, body == null ? 0 : body.velocity.magnitude * 3.6f));
		}
	}

	// A 300 long straight road with its road surface, and roadworks on the shoulder: cones that may be there or not and a barrier.
	private static GameObject Block(string name, bool roadworks) {
		GameObject block = Root(name);
		block.AddComponent<DestroyTerrainBlocks>();
		BoxCollider road = block.AddComponent<BoxCollider>();
		road.center = new Vector3(0, -0.5f, 0);
		road.size = new Vector3(40, 1, 300);
		block.AddComponent<MeshRenderer>();
		block.AddComponent<AdjustMipMapBias>();
		if(roadworks) {
			for(int i = 0; i < 4; i++) {
				Obstacle(block, "Cone", new Vector3(10, 0.5f, -40 + 20 * i)).AddComponent<RandomDestoyGameObject>();
			}
			GameObject barrier = Obstacle(block, "Barrier", new Vector3(-12, 0.6f, 60));
			barrier.AddComponent<Rigidbody>().isKinematic = true;
			GameObject sign = Obstacle(block, "Barrier Sign", new Vector3(-12, 2, 60));
			Rigidbody signBody = sign.AddComponent<Rigidbody>();
			signBody.isKinematic = true;
			barrier.AddComponent<FixedJoint>().connectedBody = signBody;
			barrier.AddComponent<RemoveFixedJointOnCollision>();
		}
		Resources.Register(name, block);
		return block;
	}

	private static GameObject Obstacle(GameObject parent, string name, Vector3 position) {
		GameObject obstacle = Child(parent, name);
		obstacle.tag = "Obstacle";
		obstacle.layer = CarLayer;
		obstacle.transform.localPosition = position;
		obstacle.AddComponent<BoxCollider>();
		return obstacle;
	}

	// A traffic car on four wheels; the name tells AI_BasicCar its kind (trucks and vans keep slower).
	private static GameObject AICar(string name) {
		GameObject car = Root(name);
		car.layer = CarLayer;
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 1000;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 1, 0);
		box.size = new Vector3(2, 1.4f, 4.2f);
		AI_BasicCar ai = car.AddComponent<AI_BasicCar>();
		ai.maxTorque = 1500;
		ai.frontLeftWheel = Wheel(car, "FrontLeft", -0.8f, 1.3f, out ai.frontLeftWheelModel);
		ai.frontRightWheel = Wheel(car, "FrontRight", 0.8f, 1.3f, out ai.frontRightWheelModel);
		ai.rearLeftWheel = Wheel(car, "RearLeft", -0.8f, -1.3f, out ai.rearLeftWheelModel);
		ai.rearRightWheel = Wheel(car, "RearRight", 0.8f, -1.3f, out ai.rearRightWheelModel);
		car.AddComponent<AIDestroy>();
		car.AddComponent<CarColorFK>().carRenderer = Add<MeshRenderer>(car, "Body");
		Resources.Register(name, car);
		return car;
	}

	private static WheelCollider Wheel(GameObject car, string name, float x, float z, out Transform model) {
		WheelCollider wheel = Add<WheelCollider>(car, name + "Wheel");
		wheel.radius = 0.4f;
		wheel.transform.localPosition = new Vector3(x, 0.4f, z);
		model = Child(car, name + "Model").transform;
		model.localPosition = wheel.transform.localPosition;
		return wheel;
	}

	// The race tracks' opponent on the racing line (on every race track) and, on the tracks with traffic: ground, traffic paths round
	// the track's loop (and one the other way), the traffic spawner and the tracks' other scenery.
	static partial void Traffic(string level, GameObject scene) {
		if(level.StartsWith("Endless")) {
			return;
		}
		Vector3[] loop = new[] { Vector3.zero }.Concat(checkPointPlaces).ToArray();
		GameObject line = Path("Racing Line", null, loop, 0, 60);

		// Its grid slot is beside the player's, on the side the online players' slots (3 and more to the right) leave free.
		GameObject opponent = Root("Opponent", "AICar");
		opponent.layer = CarLayer;
		opponent.transform.position = new Vector3(-3, 0, -15);
		opponent.AddComponent<Rigidbody>();
		opponent.AddComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4.5f);
		opponent.AddComponent<EVP.VehicleController>();
		opponent.AddComponent<AI_RaceCar_Edy>().wayPointRoot = line.transform;

		if(level != "RoundHill" && level != "Rally" && level != "Tutorial_City") {
			return;
		}
		GameObject ground = Root("Ground");
		BoxCollider surface = ground.AddComponent<BoxCollider>();
		surface.center = new Vector3(50, -0.5f, 0);
		surface.size = new Vector3(400, 1, 400);
		ground.AddComponent<MeshRenderer>();
		ground.AddComponent<AdjustMipMapBias>();

		// A path's lanes lie to its left (-1), on it (0) and, on three-lane tracks, to its right (1): the reverse path runs one lane (3.5)
		// inside the loop, to the forward path's right, so the lanes 0 of the two never meet.
		Path("AIPath Forward", "AIWayPointRoot", loop, 25, 40);
		Vector3[] inside = loop.Reverse().Select(p => p + new Vector3(p.x < 50 ? 3.5f : -3.5f, 0, p.z > 0 ? -3.5f : p.z < 0 ? 3.5f : 0)).ToArray();
		Path("AIPath Reverse", "AIWayPointRoot", inside, 25, 40);

		AISpawnHandler traffic = Root("AI Spawner").AddComponent<AISpawnHandler>();
		traffic.activeCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		traffic.aiCarsToUse = new[] { AICar("AI_Sedan"), AICar("AI_PickUp"), AICar("AI_Bus") };

		// Scenery: a speed zone, a camera that is only on in the editor with its picture effects, and the tutorial's path hint.
		Child(scene, "Speed Zone").AddComponent<DrawSpeedZone>().transform.localScale = new Vector3(12, 4, 30);
		GameObject effects = Child(scene, "Showcase Camera");
		effects.AddComponent<Camera>();
		effects.AddComponent<DisableThisCamera>();
		effects.AddComponent<SepiaToneEffect>().material = new Material(Shader.Find("Hidden/Sepiatone Effect"));
		effects.AddComponent<TwirlEffect>().material = new Material(Shader.Find("Hidden/Twirt Effect Shader"));
		effects.AddComponent<VortexEffect>().material = new Material(Shader.Find("Hidden/Twist Effect"));
		if(level == "Tutorial_City") {
			GameObject hint = Child(scene, "Path Indicator");
			hint.transform.position = new Vector3(0, 0.2f, 20);
			hint.AddComponent<SWS.PathIndicator>();
			Add<ParticleSystem>(hint, "Arrows");
		}
		if(level == "Rally") {
			// Off the track: a car driven by forces and a rolling log head off into the distance.
			GameObject rallyCar = Root("Runaway Rally Car");
			rallyCar.transform.position = new Vector3(-100, 0, 0);
			rallyCar.AddComponent<Rigidbody>().mass = 800;
			rallyCar.AddComponent<AI_SuperBasicCar>().throttelInput = 1f;
			GameObject log = Root("Rolling Log", "Obstacle");
			log.transform.position = new Vector3(-120, 1, 100);
			log.AddComponent<Rigidbody>().mass = 50000;
			log.AddComponent<MoveObjectForward>();
		}
	}

	// Waypoints every step units along the closed loop, each facing the next; corners keep cars below cornerSpeed (km/h).
	private static GameObject Path(string name, string tag, Vector3[] corners, float step, float cornerSpeed) {
		GameObject root = Root(name, tag);
		List<Vector3> points = new List<Vector3>();
		List<float> speeds = new List<float>();
		for(int i = 0; i < corners.Length; i++) {
			Vector3 from = corners[i], to = corners[(i + 1) % corners.Length];
			int n = step > 0 ? System.Math.Max(1, Mathf.RoundToInt((to - from).magnitude / step)) : 2;
			for(int k = 0; k < n; k++) {
				// On the racing line the second point of a side comes 25 before its end, where it brakes for the corner.
				points.Add(step > 0 ? Vector3.Lerp(from, to, (float)k / n) : k == 0 ? from : to - (to - from).normalized * 25);
				speeds.Add(k == n - 1 ? cornerSpeed : step > 0 ? 0 : 250);
			}
		}
		for(int i = 0; i < points.Count; i++) {
			Waypoint point = Add<Waypoint>(root, "Waypoint " + i);
			point.transform.position = points[i];
			point.transform.rotation = Quaternion.LookRotation(points[(i + 1) % points.Count] - points[i], Vector3.up);
			point.maxSpeed = speeds[i];
		}
		return root;
	}
}
