// Stands in for the game: pawns, their trackers, generation, sanity and thoughts.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.SquadAI;
using Verse.AI;

namespace Verse
{
    public enum Gender { Male, Female }

    public class PawnName
    {
        public string nick;

        public override string ToString()
        {
            return nick;
        }
    }

    public class Backstory
    {
        public string title;
        public string baseDesc;
    }

    /// <summary>
    /// A tracker belongs to one pawn and saves its own state.
    /// </summary>
    public class PawnTracker : IExposable
    {
        public Pawn pawn;

        public PawnTracker(Pawn pawn)
        {
            this.pawn = pawn;
        }

        public virtual void ExposeData()
        {
        }
    }

    public class StatusLevel
    {
        public float CurLevel = 80f;
    }

    public class StatusLevel_Rest : StatusLevel
    {
    }

    public class StatusLevel_Food : StatusLevel
    {
        public bool Hungry
        {
            get
            {
                return CurLevel < 30f;
            }
        }

        public bool UrgentlyHungry
        {
            get
            {
                return CurLevel < 10f;
            }
        }

        public bool ShouldTrySatisfy
        {
            get
            {
                return Hungry;
            }
        }
    }

    public class Injury
    {
        public float damage;
        public bool isOld;
        public bool isTreated;
        public float treatmentQuality;
    }

    public class PawnBodyModel
    {
        public List<Injury> injuries = new List<Injury>();

        public List<Injury> GetInjuries()
        {
            return injuries;
        }
    }

    public class Pawn_HealthTracker : PawnTracker
    {
        public PawnBodyModel bodyModel = new PawnBodyModel();
        private bool downed;

        public Pawn_HealthTracker(Pawn pawn) : base(pawn)
        {
        }

        public int Health
        {
            get
            {
                return pawn.health;
            }
        }

        public int MaxHealth
        {
            get
            {
                return pawn.def.maxHealth;
            }
        }

        public bool Downed
        {
            get
            {
                return downed;
            }
        }

        public bool NeedsTreatment
        {
            get
            {
                return bodyModel.injuries.Any(i => !i.isTreated);
            }
        }

        public void ForceDowned()
        {
            if (!downed)
            {
                downed = true;
                Log.Report(pawn.Label + " is downed");
            }
        }

        /// <summary>
        /// Does nothing in this stub; in the game, each health tick advances wounds and natural
        /// healing.
        /// </summary>
        public void HealthTick()
        {
        }

        /// <summary>
        /// The damage becomes an injury and lowers health; under 30% the pawn goes down, at zero it
        /// dies. Healing damage raises health instead.
        /// </summary>
        public void ApplyDamage(DamageInfo dinfo)
        {
            if (dinfo.Def.healing)
            {
                pawn.health = Math.Min(MaxHealth, pawn.health + dinfo.Amount);
                downed = downed && pawn.health < MaxHealth * 0.3f;
                return;
            }
            bodyModel.injuries.Add(new Injury { damage = dinfo.Amount });
            pawn.health -= dinfo.Amount;
            PostApplyDamage(dinfo);
        }

        public void PostApplyDamage(DamageInfo dinfo)
        {
            if (pawn.health <= 0 && !pawn.Destroyed)
            {
                Log.Report(pawn.Label + " died");
                pawn.Destroy(DestroyMode.Kill);
            }
            else if (pawn.health < MaxHealth * 0.3f && !pawn.Destroyed)
            {
                ForceDowned();
            }
        }

        public override void ExposeData()
        {
            Scribe_Values.LookValue(ref downed, "downed");
        }
    }

    /// <summary>
    /// Walks its pawn one cell every six ticks toward a destination.
    /// </summary>
    public class Pawn_PathFollower : PawnTracker
    {
        public IntVec3 destination = IntVec3.Invalid;
        private int cooldown;

        public Pawn_PathFollower(Pawn pawn) : base(pawn)
        {
        }

        public void StartPath(IntVec3 dest)
        {
            destination = dest;
        }

        public void PatherTick()
        {
            if (!destination.IsValid || pawn.Downed || !pawn.Spawned || --cooldown > 0)
            {
                return;
            }
            cooldown = 6;
            IntVec3 d = destination - pawn.Position;
            // Steps one cell straight toward the destination, diagonally while both axes differ,
            // passing through any wall or thing in the way; the game's path follower walks a path
            // found around obstacles.
            pawn.Position = pawn.Position + new IntVec3(Math.Sign(d.x), 0, Math.Sign(d.z));
            if (pawn.Position == destination)
            {
                destination = IntVec3.Invalid;
            }
        }
    }

    public class Pawn_DrawTracker : PawnTracker
    {
        public Pawn_DrawTracker(Pawn pawn) : base(pawn)
        {
        }

        public void DrawTrackerTick()
        {
        }

        public void Notify_DamageApplied(DamageInfo dinfo)
        {
        }
    }

    public class Pawn_StanceTracker : PawnTracker
    {
        public Pawn_StanceTracker(Pawn pawn) : base(pawn)
        {
        }

        public bool FullBodyBusy
        {
            get
            {
                return pawn.Downed;
            }
        }

        public void StanceTrackerTick()
        {
        }

        public void Notify_DamageTaken(DamageInfo dinfo)
        {
        }
    }

    public class Pawn_NativeVerbs : PawnTracker
    {
        public Pawn_NativeVerbs(Pawn pawn) : base(pawn)
        {
        }
    }

    public class Pawn_InventoryTracker : PawnTracker
    {
        public Pawn_InventoryTracker(Pawn pawn) : base(pawn)
        {
        }
    }

    public class Pawn_FilthTracker : PawnTracker
    {
        public Pawn_FilthTracker(Pawn pawn) : base(pawn)
        {
        }
    }

    public class Pawn_ApparelTracker : PawnTracker
    {
        public Pawn_ApparelTracker(Pawn pawn) : base(pawn)
        {
        }
    }

    public class Pawn_Ownership : PawnTracker
    {
        public Pawn_Ownership(Pawn pawn) : base(pawn)
        {
        }
    }

    public class Pawn_EquipmentTracker : PawnTracker
    {
        public Pawn_EquipmentTracker(Pawn pawn) : base(pawn)
        {
        }

        public void EquipmentTrackerTick()
        {
        }
    }

    public class Pawn_CarryHands : PawnTracker
    {
        public Pawn_CarryHands(Pawn pawn) : base(pawn)
        {
        }

        public void CarryHandsTick()
        {
        }
    }

    public class Pawn_TalkTracker : PawnTracker
    {
        public Pawn_TalkTracker(Pawn pawn) : base(pawn)
        {
        }

        public void TalkTrackerTick()
        {
        }
    }

    public class Pawn_PrisonerTracker : PawnTracker
    {
        public Pawn_PrisonerTracker(Pawn pawn) : base(pawn)
        {
        }

        public void PrisonerTrackerTick()
        {
        }
    }

    public class Pawn_SkillTracker : PawnTracker
    {
        public Pawn_SkillTracker(Pawn pawn) : base(pawn)
        {
        }

        public void SkillsTick()
        {
        }
    }

    public class Pawn_PlayerController : PawnTracker
    {
        public Pawn_PlayerController(Pawn pawn) : base(pawn)
        {
        }

        public void PlayerControllerTick()
        {
        }
    }

    public class Pawn_AgeTracker : PawnTracker
    {
        public int age = 30;

        public Pawn_AgeTracker(Pawn pawn) : base(pawn)
        {
        }

        public override void ExposeData()
        {
            Scribe_Values.LookValue(ref age, "age");
        }
    }

    public class Pawn_StoryTracker : PawnTracker
    {
        public Backstory childhood;
        private Backstory adulthoodInt;

        public Pawn_StoryTracker(Pawn pawn) : base(pawn)
        {
        }

        /// <summary>
        /// Only a pawn of 20 or more has lived an adulthood.
        /// </summary>
        public Backstory adulthood
        {
            get
            {
                return pawn.ageTracker.age >= 20 ? adulthoodInt : null;
            }
            set
            {
                adulthoodInt = value;
            }
        }
    }

    public class Pawn_FoodTracker : PawnTracker
    {
        public StatusLevel_Food Food = new StatusLevel_Food();

        public Pawn_FoodTracker(Pawn pawn) : base(pawn)
        {
        }

        public void FoodTick()
        {
            Food.CurLevel = Math.Max(0f, Food.CurLevel - 0.002f);
        }

        public override void ExposeData()
        {
            Scribe_Values.LookValue(ref Food.CurLevel, "food");
        }
    }

    public class Pawn_RestTracker : PawnTracker
    {
        public StatusLevel_Rest Rest = new StatusLevel_Rest();

        public Pawn_RestTracker(Pawn pawn) : base(pawn)
        {
        }

        /// <summary>
        /// Does nothing here, so rest stays at its starting level; in the game, rest falls while
        /// the pawn is awake.
        /// </summary>
        public void RestTick()
        {
        }

        public override void ExposeData()
        {
            Scribe_Values.LookValue(ref Rest.CurLevel, "rest");
        }
    }

    public class Thought
    {
        public ThoughtDef def;

        public Thought(ThoughtDef def)
        {
            this.def = def;
        }
    }

    public class ThoughtHandler
    {
        public List<Thought> thoughts = new List<Thought>();

        public void TryGainThought(Thought t)
        {
            thoughts.Add(t);
        }
    }

    public class Pawn_PsychologyTracker : PawnTracker
    {
        public ThoughtHandler thoughts = new ThoughtHandler();

        public Pawn_PsychologyTracker(Pawn pawn) : base(pawn)
        {
        }

        public void PsychologyTick()
        {
        }
    }

    /// <summary>
    /// Asks the race's think tree for a job whenever its pawn is idle.
    /// </summary>
    public class Pawn_Thinker : PawnTracker
    {
        public Pawn_Thinker(Pawn pawn) : base(pawn)
        {
        }

        public void MindTick()
        {
            ThinkTreeDef tree = pawn.RaceProps.thinkTree;
            if (tree == null || pawn.Downed || !pawn.Spawned || pawn.jobs.curJob != null)
            {
                return;
            }
            JobPackage package = tree.thinkRoot.TryIssueJobPackage(pawn);
            if (package != null)
            {
                pawn.jobs.StartJob(package.job);
            }
        }
    }

    public class Pawn_MindState : PawnTracker
    {
        public SanityState Sanity = SanityState.Normal;
        public PawnDuty duty;

        public Pawn_MindState(Pawn pawn) : base(pawn)
        {
        }

        public override void ExposeData()
        {
            Scribe_Values.LookValue(ref Sanity, "sanity", SanityState.Normal);
        }
    }

    public class Pawn : ThingWithComponents
    {
        public PawnKindDef kindDef;
        public PawnName name;
        public Gender gender;
        public Faction jailerFactionInt;
        public Pawn_StoryTracker story;
        public Pawn_AgeTracker ageTracker;
        public Pawn_ApparelTracker apparel;
        public Pawn_EquipmentTracker equipment;
        public Pawn_Thinker thinker;
        public Pawn_PlayerController playerController;
        public Pawn_JobTracker jobs;
        public Pawn_HealthTracker healthTracker;
        public Pawn_PathFollower pather;
        public Pawn_InventoryTracker inventory;
        public Pawn_FilthTracker filth;
        public Pawn_FoodTracker food;
        public Pawn_RestTracker rest;
        public Pawn_CarryHands carryHands;
        public Pawn_PsychologyTracker psychology;
        public Pawn_PrisonerTracker prisoner;
        public Pawn_Ownership ownership;
        public Pawn_TalkTracker talker;
        public Pawn_SkillTracker skills;
        public Pawn_DrawTracker drawer;
        public Pawn_StanceTracker stances;
        public Pawn_NativeVerbs natives;
        public Pawn_MindState mindState;

        public PawnName Name
        {
            get
            {
                return name;
            }
        }

        public override string Label
        {
            get
            {
                return name != null ? name.nick : def.label;
            }
        }

        public RaceProperties RaceProps
        {
            get
            {
                return def.race;
            }
        }

        public Pawn_MindState MindState
        {
            get
            {
                return mindState;
            }
        }

        public bool Downed
        {
            get
            {
                return healthTracker.Downed;
            }
        }

        public bool IsPrisonerOfColony
        {
            get
            {
                return jailerFactionInt != null && jailerFactionInt == Faction.OfColony;
            }
        }

        public bool IsColonist
        {
            get
            {
                return Faction != null && Faction == Faction.OfColony && RaceProps.humanoid && !IsPrisonerOfColony;
            }
        }

        /// <summary>
        /// Makes every tracker that the class's own constructor, or a loaded game, has not made.
        /// </summary>
        public override void PostMake()
        {
            base.PostMake();
            pather = pather ?? new Pawn_PathFollower(this);
            drawer = drawer ?? new Pawn_DrawTracker(this);
            stances = stances ?? new Pawn_StanceTracker(this);
            healthTracker = healthTracker ?? new Pawn_HealthTracker(this);
            jobs = jobs ?? new Pawn_JobTracker(this);
            natives = natives ?? new Pawn_NativeVerbs(this);
            inventory = inventory ?? new Pawn_InventoryTracker(this);
            filth = filth ?? new Pawn_FilthTracker(this);
            story = story ?? new Pawn_StoryTracker(this);
            ageTracker = ageTracker ?? new Pawn_AgeTracker(this);
            apparel = apparel ?? new Pawn_ApparelTracker(this);
            equipment = equipment ?? new Pawn_EquipmentTracker(this);
            thinker = thinker ?? new Pawn_Thinker(this);
            playerController = playerController ?? new Pawn_PlayerController(this);
            food = food ?? new Pawn_FoodTracker(this);
            rest = rest ?? new Pawn_RestTracker(this);
            carryHands = carryHands ?? new Pawn_CarryHands(this);
            psychology = psychology ?? new Pawn_PsychologyTracker(this);
            prisoner = prisoner ?? new Pawn_PrisonerTracker(this);
            ownership = ownership ?? new Pawn_Ownership(this);
            talker = talker ?? new Pawn_TalkTracker(this);
            skills = skills ?? new Pawn_SkillTracker(this);
            mindState = mindState ?? new Pawn_MindState(this);
        }

        public override void Tick()
        {
            // Only these five trackers are ticked here; the game's pawn also ticks its stances,
            // equipment, skills and other trackers.
            pather.PatherTick();
            healthTracker.HealthTick();
            jobs.JobTrackerTick();
            food.FoodTick();
            thinker.MindTick();
        }

        public override void PostApplyDamage(DamageInfo dinfo)
        {
            healthTracker.ApplyDamage(dinfo);
        }

        public void TryDoMentalBreak(SanityState state)
        {
            PsychologyUtility.TryDoMentalBreak(this, state);
        }

        public void ChangePawnFactionTo(Faction faction)
        {
            SetFactionDirect(faction);
            jailerFactionInt = null;
        }

        public override void ExposeData()
        {
            // Saves only the fields below; the game's pawn also saves its story, skills,
            // equipment, apparel, inventory and other trackers, which are made anew and empty by
            // PostMake when a pawn is loaded here.
            base.ExposeData();
            Scribe_Defs.LookDef(ref kindDef, "kindDef");
            Scribe_Values.LookValue(ref gender, "sex");
            Scribe_References.LookReference(ref jailerFactionInt, "jailerFaction");
            string nick = name != null ? name.nick : null;
            Scribe_Values.LookValue(ref nick, "nick");
            name = nick != null ? new PawnName { nick = nick } : null;
            Scribe_Deep.LookDeep(ref healthTracker, "healthTracker", this);
            Scribe_Deep.LookDeep(ref ageTracker, "ageTracker", this);
            Scribe_Deep.LookDeep(ref food, "food", this);
            Scribe_Deep.LookDeep(ref rest, "rest", this);
            Scribe_Deep.LookDeep(ref mindState, "mindState", this);
        }
    }

    public static class PawnGenerator
    {
        private static readonly string[] Nicks = { "Ann", "Bo", "Cal", "Dee", "Eli", "Fay", "Gus", "Hal", "Ivy", "Jo", "Kit", "Lu", "Max", "Ned", "Oz", "Pia" };
        private static readonly string[] Titles = { "farm hand", "scavenger", "medic", "cook", "soldier", "miner" };
        internal static int made;

        public static Pawn GeneratePawn(PawnKindDef kind, Faction faction = null)
        {
            Pawn p = (Pawn)ThingMaker.MakeThing(kind.race);
            p.kindDef = kind;
            p.SetFactionDirect(faction);
            p.gender = Rand.Value < 0.5f ? Gender.Male : Gender.Female;
            p.ageTracker.age = kind.ageRange.RandomInRange;
            do
            {
                // Humanoid names come from a fixed list taken in turn, with a number added after
                // each full round, not from the game's name banks.
                p.name = new PawnName { nick = kind.race.race.humanoid ? Nicks[made % Nicks.Length] + (made / Nicks.Length > 0 ? (made / Nicks.Length).ToString() : "") : kind.label };
                made++;
            }
            while (kind.race.race.humanoid && Find.ListerPawns.AllPawns.Any(o => o.Name.nick == p.name.nick));
            p.story.childhood = new Backstory { title = Titles.RandomElement(), baseDesc = "grew up on a " + Titles.RandomElement() + "'s world" };
            p.story.adulthood = new Backstory { title = Titles.RandomElement(), baseDesc = "worked as a " + Titles.RandomElement() };
            return p;
        }
    }

    public static class RestUtility
    {
        public static bool InBed(this Pawn p)
        {
            return p.Spawned && Find.ThingGrid.ThingsListAt(p.Position).Any(t => t.def.isBed);
        }
    }

    public static class GenHostility
    {
        public static bool HostileTo(this Thing t, Faction f)
        {
            return t.Faction != null && t.Faction.IsHostileToward(f);
        }
    }

    public enum ReservationType { All }

    public static class ReservationUtility
    {
        /// <summary>
        /// A thing is reserved while another pawn's current job targets it.
        /// </summary>
        public static bool CanReserve(this Pawn p, Thing target, ReservationType type)
        {
            // The reservation type is ignored, and a thing counts as reserved only while it is the
            // first target of another pawn's current job; the game keeps its own table of
            // reservations.
            return !Find.ListerPawns.AllPawns.Any(o => o != p && o.jobs.curJob != null && o.jobs.curJob.targetA.Thing == target);
        }
    }

    public struct RegionTraverseParameters
    {
        public Pawn pawn;

        public static RegionTraverseParameters For(Pawn pawn, bool canBash)
        {
            // canBash is dropped here; the game's traverse parameters keep it.
            return new RegionTraverseParameters { pawn = pawn };
        }
    }

    public static class GenClosest
    {
        public static Thing ClosestThingReachableGlobal(IntVec3 root, IEnumerable<Thing> things, PathMode mode, RegionTraverseParameters traverseParams, float maxDistance)
        {
            // The path mode and traverse parameters are ignored, so things behind walls are still
            // returned by distance alone; the game's search only returns things the pawn can
            // reach.
            return things.Where(t => (t.Position - root).LengthHorizontalSquared <= maxDistance * maxDistance).OrderBy(t => (t.Position - root).LengthHorizontalSquared).FirstOrDefault();
        }
    }
}

namespace RimWorld
{
    using Verse;

    public static class PsychologyUtility
    {
        public static void TryDoMentalBreak(Pawn p, SanityState state)
        {
            p.MindState.Sanity = state;
            Log.Report(p.Label + " sanity: " + state);
        }
    }

    /// <summary>
    /// Raiders and groups: kinds of the faction drawn at random until their combat power reaches
    /// the points.
    /// </summary>
    public static class PawnGroupMaker
    {
        public static IEnumerable<Pawn> GenerateArrivingPawns(IncidentParms parms, Faction faction, bool fighters)
        {
            List<PawnKindDef> kinds = faction.def.pawnKinds.Where(k => !fighters || k.isFighter).ToList();
            if (kinds.Count == 0)
            {
                kinds = faction.def.pawnKinds;
            }
            List<Pawn> pawns = new List<Pawn>();
            float total = 0f;
            do
            {
                PawnKindDef kind = kinds.RandomListElement();
                pawns.Add(PawnGenerator.GeneratePawn(kind, faction));
                total += kind.combatPower;
            }
            while (total < parms.points && pawns.Count < 60);
            return pawns;
        }
    }
}

namespace RimWorld.SquadAI
{
    using Verse;

    public class StateGraph
    {
        public string name;

        public StateGraph(string name)
        {
            this.name = name;
        }
    }

    public static class GraphMaker
    {
        public static StateGraph AssaultColonyGraph(Faction faction)
        {
            return new StateGraph("AssaultColony");
        }

        public static StateGraph TravelAndExitGraph(IntVec3 dest)
        {
            return new StateGraph("TravelAndExit to " + dest);
        }

        public static StateGraph VisitColonyGraph(Faction faction, IntVec3 chillSpot)
        {
            return new StateGraph("VisitColony at " + chillSpot);
        }
    }

    /// <summary>
    /// Records the squad it was given; it does not steer the pawns.
    /// </summary>
    public class Brain
    {
        public Faction faction;
        public StateGraph graph;
        public List<Pawn> ownedPawns;

        public void Notify_PawnTookDamage(Pawn p, DamageInfo dinfo)
        {
        }
    }

    public static class BrainMaker
    {
        public static Brain MakeNewBrain(Faction faction, StateGraph graph, IEnumerable<Pawn> pawns)
        {
            Brain brain = new Brain { faction = faction, graph = graph, ownedPawns = pawns.ToList() };
            Find.Map.brains.Add(brain);
            Log.Report("SQUAD BRAIN: " + graph.name + " for " + brain.ownedPawns.Count + " pawns of " + (faction != null ? faction.name : "no faction"));
            return brain;
        }
    }

    public static class KingUtility
    {
        public static Brain GetSquadBrain(this Pawn p)
        {
            return Find.Map.brains.FirstOrDefault(b => b.ownedPawns.Contains(p));
        }
    }
}
