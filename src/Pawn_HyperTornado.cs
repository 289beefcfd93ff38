/*
 * A pawn subclass that acts as a spinning tornado. Each tick it runs the standard pawn trackers
 * and destroys things in the eight surrounding cells. Every 40 ticks it calls Proximity, which
 * downs humanoid pawns standing next to it. It vanishes when it is downed, or after logging a
 * history event when it reaches the map's no-build edge area. Draw renders a textured plane turned
 * by the angle that Tick advances.
 */
using System;
using System.Linq;
using VerseBase;		// MaterialPool/MeshPool
using Verse;			// Pawn/Building stuff
using RimWorld;
using RimWorld.SquadAI;
using Verse.AI;
using UnityEngine;


namespace DalbeVo
{
    class Pawn_HyperTornado:Pawn
    {
		/// <summary>
		/// Loaded in Init from "Pawns/HyperTornado" and used only by Draw.
		/// </summary>
		private Material TornadoTex;

		/// <summary>
		/// Ticks left until the next Proximity call; Tick resets it to 40 after each call.
		/// </summary>
		private int delay = 40;
		/// <summary>
		/// Random.Range with ints excludes the maximum, so this starts at 2000 to 5999. Tick takes
		/// 2 off per tick while the value stays positive, so it reaches exactly 0 once after about
		/// half that many ticks and then goes negative.
		/// </summary>
		private int Time = UnityEngine.Random.Range(2000, 6000);

		private float CurRotationInt = 0f;
        private float RotationSpeed = 15f;

		/// <summary>
		/// Runs through every humanoid pawn def and gathers the pawns whose def name equals that
		/// def's string form. Any of those pawns standing on one of the eight adjacent cells and
		/// not already downed is forced downed, and blood filth tagged with the pawn's nick is made
		/// on a random cell next to the tornado.
		/// </summary>
		private void Proximity()
		{
			foreach (ThingDef raceDef in from t in DefDatabase<ThingDef>.AllDefs
					where t.eType == EntityType.Pawn && t.race.humanoid
					select t)
			{
				var pawnsOfRace = (from p in Find.ListerPawns.AllPawns where p.def.defName == raceDef.ToString()
					select p).ToList();

				foreach (Pawn p in pawnsOfRace.InRandomOrder())
				{
					foreach (IntVec3 loc in this.AdjacentSquares8Way())
					{
						// A pawn occupies one cell, so it matches at most one of the eight cells
						// per call.
						if (p.Position == loc && !p.Downed)
						{
							p.healthTracker.ForceDowned();
							
							IntVec3 randomloc = GenAdj.RandomAdjSquare8Way(this.Position);
							ThingDef thingDef = DefDatabase<ThingDef>.GetNamed("FilthBlood", true);
							FilthMaker.MakeFilth(randomloc, thingDef, p.Name.nick);
						}
					}
				}
			}
		}

        /// <summary>
        /// Init runs here so the trackers that Tick and PostApplyDamage use without null checks
        /// exist from construction.
        /// </summary>
        public Pawn_HyperTornado()
        {
			this.Init();
		}

		/// <summary>
		/// Only these trackers are built here; the other trackers that Tick touches are
		/// null-checked there.
		/// </summary>
		private void Init()
		{
			this.pather = new Pawn_PathFollower(this);
			this.drawer = new Pawn_DrawTracker(this);
			this.stances = new Pawn_StanceTracker(this);
			this.healthTracker = new Pawn_HealthTracker(this);
			this.jobs = new Pawn_JobTracker(this);
			this.natives = new Pawn_NativeVerbs(this);
			this.inventory = new Pawn_InventoryTracker(this);
			this.filth = new Pawn_FilthTracker(this);
			this.TornadoTex = MaterialPool.MatFrom("Pawns/HyperTornado");
		}

        public override void ExposeData()
        {
            base.ExposeData();

            Scribe_Defs.LookDef(ref this.kindDef, "kindDef");
            Scribe_References.LookReference(ref this.jailerFactionInt, "jailerFaction");
            Scribe_Deep.LookDeep(ref this.story, "story", this);
            Scribe_Values.LookValue(ref this.gender, "sex", Gender.Male, false);
            Scribe_Deep.LookDeep(ref this.ageTracker, "ageTracker", this);
            Scribe_Deep.LookDeep(ref this.apparel, "apparel", this);
            Scribe_Deep.LookDeep(ref this.equipment, "equipment", this);
            Scribe_Deep.LookDeep(ref this.thinker, "mind", this);
            Scribe_Deep.LookDeep(ref this.playerController, "playerController", this);
            Scribe_Deep.LookDeep(ref this.jobs, "jobs", this);
            Scribe_Deep.LookDeep(ref this.healthTracker, "healthTracker", this);
            Scribe_Deep.LookDeep(ref this.pather, "pather", this);
            Scribe_Deep.LookDeep(ref this.inventory, "inventory", this);
            Scribe_Deep.LookDeep(ref this.filth, "filth", this);
            Scribe_Deep.LookDeep(ref this.food, "food", this);
            Scribe_Deep.LookDeep(ref this.rest, "rest", this);
            Scribe_Deep.LookDeep(ref this.carryHands, "carryHands", this);
            Scribe_Deep.LookDeep(ref this.psychology, "psychology", this);
            Scribe_Deep.LookDeep(ref this.prisoner, "prisoner", this);
            Scribe_Deep.LookDeep(ref this.ownership, "ownership", this);
            Scribe_Deep.LookDeep(ref this.talker, "talker", this);
            Scribe_Deep.LookDeep(ref this.skills, "skills", this);
        }

        /// <summary>
        /// Blunt damage is halved and truncated (15 becomes 7) and goes only to the base method.
        /// The early return skips the drawer, stance, job, squad brain and health tracker
        /// notifications below.
        /// </summary>
        public override void PostApplyDamage(DamageInfo dinfo)
        {
			if (dinfo.Def == DamageTypeDefOf.Blunt)
			{
				var halved = new DamageInfo(dinfo.Def, (int) (dinfo.Amount*0.5f), dinfo.Instigator, dinfo.Direction);
				base.PostApplyDamage(halved);
				return;
			}

			base.PostApplyDamage(dinfo);
			this.drawer.Notify_DamageApplied(dinfo);
			this.stances.Notify_DamageTaken(dinfo);
			this.jobs.Notify_DamageTaken(dinfo);
			// The brain is null when the pawn is in no squad.
			Brain brain = this.GetSquadBrain();
			if (brain != null)
			{
				brain.Notify_PawnTookDamage(this, dinfo);
			}
			this.healthTracker.PostApplyDamage(dinfo);
		}

        public override void Tick()
        {
			// With the debug no-animals setting on, a non-humanoid race is removed instead of
			// ticking.
			if (DebugSettings.noAnimals && !base.RaceProps.humanoid)
			{
				this.Destroy(DestroyMode.Vanish);
			}
			else
			{
				// Pathing pauses while a stance keeps the full body busy.
				if (!this.stances.FullBodyBusy)
				{
					this.pather.PatherTick();
				}
				this.drawer.DrawTrackerTick();
				this.healthTracker.HealthTick();
				this.stances.StanceTrackerTick();
				if (this.equipment != null)
				{
					this.equipment.EquipmentTrackerTick();
				}
				if (this.jobs != null)
				{
					this.jobs.JobTrackerTick();
				}
				if (this.carryHands != null)
				{
					this.carryHands.CarryHandsTick();
				}
				if (this.talker != null)
				{
					this.talker.TalkTrackerTick();
				}
				if (this.psychology != null)
				{
					this.psychology.PsychologyTick();
				}
				if (this.food != null)
				{
					this.food.FoodTick();
				}
				if (this.rest != null)
				{
					this.rest.RestTick();
				}
				if (this.prisoner != null)
				{
					this.prisoner.PrisonerTrackerTick();
				}
				if (this.skills != null)
				{
					this.skills.SkillsTick();
				}
				if (this.thinker != null)
				{
					this.thinker.MindTick();
				}
				if (this.playerController != null)
				{
					this.playerController.PlayerControllerTick();
				}

				foreach (IntVec3 loc in this.AdjacentSquares8Way())
				{
					// The cell's list is copied first, since destroying a thing changes it.
					foreach (Thing thing in Find.ThingGrid.ThingsAt(loc).ToList())
					{
						// Corpses, other tornadoes and things whose def name is "Human" survive;
						// every other thing in the adjacent cells vanishes.
						if (thing.def.eType != EntityType.Corpse)
							if (thing.def.defName != "HyperTornado")
								if (thing.def.defName != "Human")
								thing.Destroy(DestroyMode.Vanish);
					}
				}

				delay--;
				if (delay <= 0)
				{
					this.Proximity();
					delay = 40;
				}

				// A downed tornado vanishes and its tick ends there.
				if (Downed)
				{
					this.Destroy(DestroyMode.Vanish);
					return;
				}

				// With a start of 5, the tick goes 5→4→3, then 3→1, then 1→0. The second decrement
				// is skipped once the value reaches 0, so the check below sees exactly 0.
				Time--;
				if (Time > 0)
				{
					Time--;
				}
				if (Time == 0)
				{
					// Runs only in the tick where Time equals 0: it starts a wait job, stops all
					// jobs, sets a wander duty and tries a mental break.
					jobs.StartJob(new Job(JobDefOf.Wait));
					jobs.StopAll();
					MindState.duty = new PawnDuty(DutyType.Wander);
					PsychologyUtility.TryDoMentalBreak(this, SanityState.Warden);
				}

				// There is no return after this Destroy, so the rotation line below still runs in
				// this tick.
				if (GenGrid.InNoBuildEdgeArea(this.Position))
				{
					string text = "超级龙卷风突然结束了,请幸灾乐祸殖民地的情况吧.                                                 ";
					Find.History.AddGameEvent(text, GameEventType.AreaFired, true, this.Position);
					this.Destroy(DestroyMode.Vanish);
				}
				// Draw turns this angle into the mesh rotation, so it grows by RotationSpeed every
				// tick.
				CurRotationInt += RotationSpeed;
			}
		}
 
		/// <summary>
		/// Draws the plane mesh scaled by 8, 7 and 8, lifted one altitude step above the pawn's
		/// draw position.
		/// </summary>
		public override void Draw()
        {
			Matrix4x4 drawMatrix=new Matrix4x4();
			var scale = new Vector3(8, 7, 8);
			drawMatrix.SetTRS(this.DrawPos + Altitudes.AltIncVect, (Gen.ToQuat(this.CurRotationInt)), scale);
            Graphics.DrawMesh(MeshPool.plane10, drawMatrix, this.TornadoTex, 0);
        }

	}
}
