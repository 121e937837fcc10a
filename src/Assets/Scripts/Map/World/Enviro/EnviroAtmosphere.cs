/*
 * Drives ambient environment particles for a map section. EnviroGenerator builds one
 * AtmosphereLayerInst per layer of an EnviroAtmosphere and ticks them. While a layer's spawn area
 * above the camera lies inside the section, it queues particle requests on a timer or after a set
 * distance travelled. The generator drains the static request queue after the layers tick and
 * spawns pooled particles, which TickParticles and ClearParticles update and release. Each layer's
 * spawn rate follows a sequence of curves that split the section by height.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL {
	[CreateAssetMenu(fileName = "EnviroAtmosphere", menuName = "DQ2/EnviroAtmosphere")]
	public class EnviroAtmosphere : TinyData {
		public List<AtmosphereLayerDef> layers;
	}

	[System.Serializable]
	public class AtmosphereLayerDef {
		public SoundFXType ambientSound;

		public Vector2 windDirection;
		public float windForce;
		public float windAccel;
		public float windMaxAccel;
		public List<EnviroParticleDef> particles;
		/// <summary>
		/// Used in order; each percentDist is the section fraction where that curve ends, so 0.3
		/// then 0.7 covers 0–0.3 and 0.3–0.7, and the last curve carries on to the top.
		/// </summary>
		public List<AtmosphereCurve> spawnCurves;

		[Range(1f, 30f)]
		public float spawnHeight;
		[Range(0f, 10f)]
		public float spawnWidth = 1f; // So values are interpreted as multipliers of cam width instead of absolute
		public Vector2 spawnOffset;
		/// <summary>
		/// When set, spawnWidth and spawnOffset.x are world units; otherwise the width scales the
		/// camera's half-width and the side offset adds half of that half-width.
		/// </summary>
		public bool useAbsolutes;
		public bool spawnLeftSide = true;
		public bool spawnRightSide = true;
		public bool snapSpawningToCenterPath;

		/// <summary>
		/// Chooses distance-based spawning (spawnDistanceMin/Max) over time-based spawning
		/// (spawnTimeMin/Max).
		/// </summary>
		public bool useSpawnDistance;

		/// <summary>
		/// A curve value of 0 maps to the Max value and 1 maps to the Min value, so higher curve
		/// values give denser spawning.
		/// </summary>
		public float spawnDistanceMin;
		public float spawnDistanceMax;

		public float spawnTimeMin = .1f;
		public float spawnTimeMax = 1f;

		[Range(1, 25)]
		public int spawnCountMin = 1; // how many to spawn at the same time (per side)
		[Range(1, 25)]
		public int spawnCountMax = 1;
	}

	[System.Serializable]
	public class AtmosphereCurve {
		public AnimationCurve curve;
		[Range(.01f, 1f)] // 1 is the whole section
		public float percentDist;
	}

	/// <summary>
	/// Runtime state of one layer within one section: tracks which spawn curve applies and counts
	/// down the time or distance until the next spawn.
	/// </summary>
	public class AtmosphereLayerInst {
		public EnviroGenerator curGenerator;
		public AtmosphereLayerDef def;
		public AtmosphereCurve currentSpawnCurve;
		public Bounds camBounds;
		public Bounds sectionBounds;
		public Bounds spawnBoundsLeft;
		public Bounds spawnBoundsRight;
		public Vector2 spawnSize;

		/// <summary>
		/// Section fractions covered by the current curve, used to rescale the section ratio into
		/// that curve's own 0–1 input.
		/// </summary>
		public float currentDistRatioMin = 0f;
		public float currentDistRatioMax = 0f;

		public float totalCurveDist;
		public float totalSectionDist;
		public float sectionMinY;
		public float sectionMaxY;

		public Queue<AtmosphereCurve> spawnCurveLayout = new Queue<AtmosphereCurve>();

		public float curSpawnTime;
		public float curSpawnDist;
		/// <summary>
		/// Height above the section bottom, in world units, at the last distance-based spawn.
		/// </summary>
		public float lastSpawnDist;

		/// <summary>
		/// Requires at least one entry in def.spawnCurves: the first becomes current and covers 0
		/// up to its percentDist, and the rest wait in spawnCurveLayout. The first interval uses
		/// the curve at 0, e.g. time max 1, min .1 and a curve value of .5 give .55 seconds.
		/// </summary>
		public AtmosphereLayerInst(AtmosphereLayerDef def, MapSection mapSection, EnviroGenerator generator) {
			camBounds = CameraController.worldBounds;
			curGenerator = generator;
			this.def = def;
			sectionBounds = mapSection.TilemapWorldBounds;
			totalSectionDist = sectionBounds.size.y;
			sectionMinY = sectionBounds.min.y;
			sectionMaxY = sectionBounds.max.y;

			float spawnW = def.useAbsolutes ? def.spawnWidth : def.spawnWidth * camBounds.extents.x;
			float spawnH = def.spawnHeight;

			spawnSize = new Vector2(spawnW, spawnH);
			lastSpawnDist = 0;

			for (int i = 0; i < def.spawnCurves.Count; ++i) {
				AtmosphereCurve curve = def.spawnCurves[i];
				if (i == 0) {
					currentSpawnCurve = curve;
				}
				else {
					spawnCurveLayout.Enqueue(curve);
				}
			}
			currentDistRatioMin = 0f;

			currentDistRatioMax = currentSpawnCurve.percentDist;
			totalCurveDist = currentDistRatioMax - currentDistRatioMin;
			float t = currentSpawnCurve.curve.Evaluate(0f);

			if (def.useSpawnDistance) {
				curSpawnDist = Mathf.Lerp(def.spawnDistanceMax, def.spawnDistanceMin, t);
			}
			else {
				curSpawnTime = Mathf.Lerp(def.spawnTimeMax, def.spawnTimeMin, t);
			}
		}

		public void Tick(float dt) {
			UpdateSpawnBounds();

			// Height of the spawn area's center as a 0–1 fraction of the section, e.g. section min
			// y 0, height 100 and center 30 give 0.3.
			float currentSectionDistRatio = Mathf.Clamp01((spawnBoundsLeft.center.y - sectionMinY) / totalSectionDist);

			// No sound and no spawning while the top of the spawn area is outside the section.
			if (spawnBoundsLeft.max.y <= sectionBounds.min.y || spawnBoundsLeft.max.y >= sectionBounds.max.y) {
				return;
			}

			Audio.PlaySound(def.ambientSound);			

			if (def.useSpawnDistance) {
				// Converts back to world units above the section bottom, so 0.3 of 100 is 30; a
				// spawn happens once that is curSpawnDist past the last spawn.
				float distToCamBottomInRatioOfSection = currentSectionDistRatio * totalSectionDist;
				float distToLastSpawnInRatioOfSection = distToCamBottomInRatioOfSection - lastSpawnDist;
				if (distToLastSpawnInRatioOfSection >= curSpawnDist) {					
					curSpawnDist = GetSpawnDist(currentSectionDistRatio);
					lastSpawnDist = distToCamBottomInRatioOfSection;					
					MakeLeftAndRightParticle();
				}	
			}
			else {
				curSpawnTime -= dt;
				if (curSpawnTime <= 0f) {
					curSpawnTime = GetSpawnTime(currentSectionDistRatio);
					// Unity's integer Random.Range excludes the max, so min 1 and max 3 give 1 or
					// 2 rounds, and equal values give exactly min.
					int spawnCount = Random.Range(def.spawnCountMin, def.spawnCountMax);
					for (int i = 0; i < spawnCount; ++i)
					{
						MakeLeftAndRightParticle();
					}
				}
			}
		}

		/// <summary>
		/// Picks one random particle def and queues it at a random point in the bounds of each
		/// enabled side.
		/// </summary>
		void MakeLeftAndRightParticle() {
			var particle = def.particles.RandElement();
			var req = new EnviroParticleSpawnRequest();
			req.particleDef = particle;
			req.windForce = def.windDirection * def.windForce;
			req.windAccel = def.windAccel;
			req.windMaxAccel = def.windMaxAccel;
			if (def.spawnLeftSide) {
				req.pos = spawnBoundsLeft.RandomPointWithinBounds();
				curGenerator.QueueRequest(req);
			}
			if (def.spawnRightSide) {
				req.pos = spawnBoundsRight.RandomPointWithinBounds();
				curGenerator.QueueRequest(req);
			}
		}

		/// <summary>
		/// Places both spawn areas just above the camera's top edge, mirrored around the camera's
		/// center x, or around the center lane's x at that height when snapping is on; Tick calls
		/// this first so its ratio uses fresh bounds.
		/// </summary>
		void UpdateSpawnBounds() {			
			camBounds = CameraController.worldBounds;
			float yVal = camBounds.max.y + def.spawnHeight * .5f + def.spawnOffset.y;
			float xOffset = def.useAbsolutes ? def.spawnOffset.x : camBounds.extents.x * .5f + def.spawnOffset.x;

			float centerX = camBounds.center.x;			
			if (def.snapSpawningToCenterPath) {
				Vector2 currentCamCenter = new Vector2(centerX, yVal);
				MapSection ms = Map.GetCurrentSection(currentCamCenter);
				float pt;
				Vector2 overshotCurCenter = ms.PosOnPathFromWorldPos(currentCamCenter, LanePosition.CenterLane, out pt);
				centerX = overshotCurCenter.x;
			}

			float leftX = centerX - xOffset;
			float rightX = centerX + xOffset;
			Vector2 spawnPosLeft = new Vector2(leftX, yVal);
			Vector2 spawnPosRight = new Vector2(rightX, yVal);

			spawnBoundsLeft = new Bounds(spawnPosLeft, spawnSize);
			spawnBoundsRight = new Bounds(spawnPosRight, spawnSize);
		}

		/// <summary>
		/// Advances the curve if needed, then rescales the section ratio into the current curve's
		/// range: with bounds 0.3–0.7, a ratio of 0.5 evaluates the curve at 0.5.
		/// </summary>
		float GetSpawnDist(float currentSectionDistRatio) {
			float dist = 0f;
			UpdateCurrentSpawnCurve(currentSectionDistRatio);

			float curveRatio = (currentSectionDistRatio - currentDistRatioMin) / totalCurveDist; // want this curve's ratio, not the whole section's.
			curveRatio = currentSpawnCurve.curve.Evaluate(curveRatio);
			dist = Mathf.Lerp(def.spawnDistanceMax, def.spawnDistanceMin, curveRatio);
			return dist;
		}

		/// <summary>
		/// Same steps as GetSpawnDist, but interpolates between spawnTimeMax and spawnTimeMin.
		/// </summary>
		float GetSpawnTime(float currentSectionDistRatio) {
			float time = 0f;
			UpdateCurrentSpawnCurve(currentSectionDistRatio);

			float curveRatio = (currentSectionDistRatio - currentDistRatioMin) / totalCurveDist; // want this curve's ratio, not the whole section's.
			curveRatio = currentSpawnCurve.curve.Evaluate(curveRatio);
			time = Mathf.Lerp(def.spawnTimeMax, def.spawnTimeMin, curveRatio);
			return time;
		}

		/// <summary>
		/// Moves to the next queued curve once the ratio reaches the current upper bound; when none
		/// is queued, the current curve stays and its range extends to 1.
		/// </summary>
		void UpdateCurrentSpawnCurve(float currentSectionDistRatio) {
			if (currentSpawnCurve != null && currentSectionDistRatio >= currentDistRatioMax) {
				currentDistRatioMin = currentSpawnCurve.percentDist;
				if (spawnCurveLayout.Count > 0) {
					currentSpawnCurve = spawnCurveLayout.Dequeue();
					currentDistRatioMax = currentSpawnCurve.percentDist;
				}
				else {
					currentDistRatioMax = 1f;
				}
				totalCurveDist = currentDistRatioMax - currentDistRatioMin;
			}
		}
	}

	/// <summary>
	/// Owns the layers for one section; the request queue and the live particle list are static and
	/// shared by every generator.
	/// </summary>
	public class EnviroGenerator {
		public MapSection curMapSection;
		public EnviroAtmosphere curAtmosphere;
		public List<AtmosphereLayerInst> layerInsts;
		public static Queue<EnviroParticleSpawnRequest> spawnRequests = new Queue<EnviroParticleSpawnRequest>();
		public static List<EnviroParticle> currentEnviroParticles = new List<EnviroParticle>();

		public EnviroGenerator(EnviroAtmosphere atmosphere, MapSection mapSection) {
			curAtmosphere = atmosphere;
			curMapSection = mapSection;
			layerInsts = new List<AtmosphereLayerInst>();
			for (int i = 0; i < atmosphere.layers.Count; ++i) {
				AtmosphereLayerDef layer = atmosphere.layers[i];
				layerInsts.Add(new AtmosphereLayerInst(layer, curMapSection, this));
			}
		}

		/// <summary>
		/// Requests that the layers queue during this tick are spawned in the same tick.
		/// </summary>
		public void Tick(float dt) {
			for (int i = 0; i < layerInsts.Count; ++i) {
				AtmosphereLayerInst layerInst = layerInsts[i];
				layerInst.Tick(dt);
			}

			while (spawnRequests.Count > 0) {
				CreateParticle(spawnRequests.Dequeue());
			}
		}

		public void QueueRequest(EnviroParticleSpawnRequest r) {
			spawnRequests.Enqueue(r);
		}
		static void CreateParticle(EnviroParticleSpawnRequest r) {
			// Requests without a particle def are dropped.
			if (r.particleDef != null) {
				EnviroParticle p = ObjectPooling.Spawn(Game.def.enviroParticlePrefab, r.pos, Quaternion.identity);
				p.Init(r.particleDef, r);
				currentEnviroParticles.Add(p);
			}
		}

		public static void TickParticles(float dt) {
			// Iterates backwards so that RemoveAt does not skip the next particle.
			for (int i = currentEnviroParticles.Count - 1; i > -1; --i) {
				var particle = currentEnviroParticles[i];
				particle.Tick(dt);
				if (particle.dead) {
					ObjectPooling.Despawn(particle);
					currentEnviroParticles.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Drops pending requests and returns every live particle to the pool, marking each one
		/// dead first.
		/// </summary>
		public static void ClearParticles() {
			spawnRequests.Clear();
			for (int i = currentEnviroParticles.Count - 1; i > -1; --i) {
				var particle = currentEnviroParticles[i];
				particle.dead = true;
				ObjectPooling.Despawn(particle);
				currentEnviroParticles.RemoveAt(i);
			}
		}
	}
}
