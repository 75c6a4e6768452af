/*
 * Runs a turn-based battle between side 1, filled from the red formation list as the player's own
 * side, and side 2, filled from the blue list as the enemy, one wave at a time. Init queues each
 * side's formations. Start builds the first wave, fires suit, captain and passive skills, sets
 * starting action values and begins the round loop. Each round picks the living role whose action
 * value has reached 100 and asks for input with ComWaitInputSkill; the answer returns through
 * CheckInputCmd and OnViewInputCmd to EmitSkill, which ends the turn and starts the next round in
 * the same call chain. When a side is wiped out, its next queued formation enters, or a
 * ComEndFight closes the fight; every command passes through SendCmd, which nests it into the open
 * skill record when there is one.
 */
using cfg;
using GameProto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HotUpdateScripts
{
    /// <summary>
    /// Holds all state of one fight. Init must run before Start, and the static GC tables must be
    /// set before either, because building roles and looking up skills both read them.
    /// </summary>
    public class FightBase : IFightLogic
    {
        /// <summary>
        /// Copied from BattleInfo.id into every end command.
        /// </summary>
        protected string FightId;

        /// <summary>
        /// Play type from BattleInfo.ptype; it decides whether a role's captain skill is kept in
        /// BattleRoleToRoleData and is sent with each init command.
        /// </summary>
        public int PlayType;

        public BattleType BattleType;

        /// <summary>
        /// The role that input handling and turn ending act on; EmitSkill, OnViewInputCmd and
        /// OnLastActionRoleActionStop all read it, and Clear resets it to null.
        /// </summary>
        public FightRole LastActionRole;

        public FightAI FightAI;

        /// <summary>
        /// State of the linear congruential generator in Rand; it is seeded once in InitRandSeed
        /// and advanced by every Rand call, including the tie-break draws in GetActionRole.
        /// </summary>
        private long RandSeed;

        public FightEventer Eventer;

        /// <summary>
        /// Receives every command that SendCmd does not put into an open after-attack record.
        /// </summary>
        protected TransferBase FightLog;

        public FightGlobalEventMgr TaskMgr;

        public ComEndFight EndCmd { get; private set; }

        /// <summary>
        /// When set and still alive, this role takes the next turn instead of the normal pick;
        /// TurnRound clears it after a single use.
        /// </summary>
        protected FightRole NextAtkRole;

        /// <summary>
        /// Starts at 0. Start raises it to 1, and CheckFightEnd raises it only when a new enemy
        /// formation enters.
        /// </summary>
        public int CurrentWave;

        /// <summary>
        /// Stops StartNewRound from beginning a round while one is running;
        /// OnLastActionRoleActionStop clears it.
        /// </summary>
        private bool InRound;

        /// <summary>
        /// Count of rounds begun; a skill input must carry this value to pass CheckInputCmd.
        /// </summary>
        public int TotalRound;

        /// <summary>
        /// The main skill record being built, with the after-attack record that SendCmd is
        /// currently filling.
        /// </summary>
        private ComSkillAtk curSkillLog;
        private ComSkillAfterAtk curSkillAfterAtk;
        //技能中触发的技能（如援军入场的战前技能），结束后回到外层技能的记录
        private Stack<(ComSkillAtk, ComSkillAfterAtk)> outerSkillLogs = new Stack<(ComSkillAtk, ComSkillAfterAtk)>();

        /// <summary>
        /// Static configuration tables shared by every fight instance.
        /// </summary>
        public static Tables GC;

        /// <summary>
        /// Last target Rid chosen on side 1, with BlueLastSelectTarget holding side 2's; both feed
        /// FightAI.PredictTarget.
        /// </summary>
        private int RedLastSelectTarget;

        private int BlueLastSelectTarget;

        /// <summary>
        /// True from StartFight until the fight ends; IsEnd returns its negation.
        /// </summary>
        protected bool Fighting = false;
        public List<FightRole> Roles = new List<FightRole>();

        /// <summary>
        /// Active skills raised by passives while a skill is running, keyed by role and target with
        /// the skill id as value, and fired once the main skill ends. Each role and target pair
        /// holds one skill, since Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<(FightRole, int), int> ReadyEmitSkills = new Dictionary<(FightRole, int), int>();

        /// <summary>
        /// True only while LastActionRole.EmitSkill runs inside EmitSkill; while it is set,
        /// AddPassiveMainSkill queues skills instead of firing them.
        /// </summary>
        public bool RoleEmitSkilling = false;

        /// <summary>
        /// Formations not yet on the field, in BattleInfo order; Start uses the first of each queue
        /// and CheckFightEnd uses the later ones.
        /// </summary>
        protected Queue<DBBattleFormt> ownRoles = new Queue<DBBattleFormt>();
        protected Queue<DBBattleFormt> enemyRoles = new Queue<DBBattleFormt>();
        /// <summary>
        /// Backup members of each side's current formation, with empty heroID entries dropped; the
        /// list is replaced whenever a formation enters.
        /// </summary>
        public List<BattleRole> OwnBackup = new List<BattleRole>();
        public List<BattleRole> EnemyBackup = new List<BattleRole>();


        public void Init(TransferBase player, BattleInfo info)
        {
            // Seeding first means every Rand call after Init, such as the entry pick, draws from
            // this fight's seed.
            InitRandSeed();
            BattleType = info.btype;
            FightId = info.id;
            PlayType = info.ptype;
            Eventer = new FightEventer(this);
            FightAI = new FightAI(this);
            FightLog = player;

            TaskMgr = new FightGlobalEventMgr(this);
            // Tasks are optional; a null or empty array leaves the task manager without events.
            if (info.tasks != null && info.tasks.Length > 0)
            {
                TaskMgr.InitEvents(info.tasks.ToList());
            }

            ParseBattleInfo(info);
        }

        /// <summary>
        /// Appends to whatever is already queued, so each call adds more waves behind the existing
        /// ones.
        /// </summary>
        public void ParseBattleInfo(BattleInfo info)
        {
            foreach (var formt in info.redflist)
            {
                ownRoles.Enqueue(formt);
            }

            foreach (var formt in info.buleflist)
            {
                enemyRoles.Enqueue(formt);
            }
        }

        /// <summary>
        /// Dequeues the first formation of both sides, so both queues must be non-empty. Team and
        /// systeam members become FightRoles, backup members only refill the backup lists, and
        /// members with an empty heroID are skipped everywhere. Outside TestAI it also picks one
        /// entry role per side for the init command.
        /// </summary>
        private ComInitFight CreateFightRole()
        {
            var initCom = new ComInitFight();
            initCom.curWave = CurrentWave;
            initCom.playType = PlayType;
            initCom.roles = new List<BattleRole>();
            List<FightRoleData> roles = new List<FightRoleData>();
            var ownFormt = ownRoles.Dequeue();
            var enemyFormt = enemyRoles.Dequeue();
            foreach (var role in ownFormt.team)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, ownFormt.leadpos, 1, PlayType));
                initCom.roles.Add(role);
            }

            foreach (var role in ownFormt.systeam)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, ownFormt.leadpos, 1, PlayType));
                initCom.roles.Add(role);
            }

            foreach (var role in enemyFormt.team)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, enemyFormt.leadpos, 2, PlayType));
                initCom.roles.Add(role);
            }

            foreach (var role in enemyFormt.systeam)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, enemyFormt.leadpos, 2, PlayType));
                initCom.roles.Add(role);
            }
            OwnBackup.Clear();
            foreach (var role in ownFormt.backupteam)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                OwnBackup.Add(role);
            }
            EnemyBackup.Clear();
            foreach (var role in enemyFormt.backupteam)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                EnemyBackup.Add(role);
            }

            // Sum of Enteranivalue over each side's roles; these are the weights for the entry
            // pick below.
            int rGold = 0;
            int sGold = 0;
            foreach (var roleData in roles)
            {
                var r = new FightRole();
                r.Initialize(roleData);
                var conf = GC.Hero.Get(roleData.HeroID);
                rGold += roleData.Side == 1 ? conf.Enteranivalue : 0;
                sGold += roleData.Side == 2 ? conf.Enteranivalue : 0;
                AddRole(r);
            }

            // Weighted pick: a Rand draw in 1..sum is compared with the running sum of weights in
            // Roles order, and the first role whose running sum exceeds the draw wins. With
            // weights 3 and 5 the sum is 8; a draw of 3 passes the first role (3 < 3 is false) and
            // picks the second (3 < 8). In TestAI no pick is made and both entry fields keep their
            // defaults.
            if (BattleType != BattleType.TestAI)
            {
                var rGot = Rand(1, rGold);
                var sGot = Rand(1, sGold);
                var curGotOwn = 0;
                var curGotEnemy = 0;
                var entry = 0;
                var bentry = 0;
                foreach (var role in Roles)
                {
                    var conf = GC.Hero.Get(role.Data.HeroID);
                    if (role.Data.Side == 1)
                    {
                        // Zero means no role chosen yet; once a Rid is set, the rest of that side
                        // is skipped.
                        if (entry != 0)
                            continue;
                        curGotOwn += conf.Enteranivalue;
                        if (rGot < curGotOwn)
                        {
                            entry = role.Data.Rid;
                        }
                    }
                    else
                    {
                        if (bentry != 0)
                            continue;
                        curGotEnemy += conf.Enteranivalue;
                        if (sGot < curGotEnemy)
                        {
                            bentry = role.Data.Rid;
                        }
                    }
                }

                // Fallback when no running sum exceeded the draw: a draw equal to the full sum, or
                // a sum of 0 where Rand(1, 0) returns 1. Find needs at least one role on the side.
                if (entry == 0)
                {
                    entry = Roles.Find((role) =>
                    {
                        return role.Data.Side == 1;
                    }).Data.Rid;
                }

                if (bentry == 0)
                {
                    bentry = Roles.Find((role) =>
                    {
                        return role.Data.Side == 2;
                    }).Data.Rid;
                }

                initCom.redEntryRid = entry;
                initCom.buleEntryRid = bentry;
            }

            return initCom;
        }

        /// <summary>
        /// StartNewRound may play whole turns inside this call until a role waits for input or the
        /// fight ends, so the properties printed afterwards can already reflect those turns.
        /// </summary>
        public void StartFight()
        {
            Fighting = true;
			FightDebug.Log("=========开始战斗=========");
			Eventer.OnFightStart.Emit();
			StartNewRound();
            foreach (var role in Roles)
            {
                role.PrintProperty();
            }
		}

        /// <summary>
        /// The wave-1 init command goes out before any skill pass, so commands those skills send
        /// follow it. The start command is sent only after action values are set, and rounds begin
        /// only after that.
        /// </summary>
        public void Start()
        {
			FightDebug.Log("=========初始化战斗=========");
			CurrentWave++;
            var rolesCmd = CreateFightRole();
            rolesCmd.curWave = CurrentWave;
            SendCmd(rolesCmd);

            BeforeStart();
            EmitSuitSkill();
            EmitCaptainSkill();
            EmitPassiveSkill();
            InitRoleSkillInfo();
            InitRoleOperateValue();

            ComStartFight com = new ComStartFight();
            SendCmd(com);


            StartFight();
        }

        private void InitRoleSkillInfo()
        {
			FightDebug.Log("初始化角色技能信息");
			Roles.ForEach((role) =>
            {
                role.UpdateSkillInfo();
            });
        }

        /// <summary>
        /// A side is beaten when none of its roles is alive. If both sides are beaten, own is
        /// false, so side 1 is treated as the loser: its next formation enters if one is queued,
        /// and otherwise side 2 wins.
        /// </summary>
        public virtual void CheckFightEnd()
        {
			bool own = false;
			bool enemy = false;
			Roles.ForEach((role) =>
			{
				if (role.Data.ALive)
				{
					if (role.Data.Side == 1)
						own = true;
					else
						enemy = true;
				}
			});
			if (!own || !enemy)
			{
				// The beaten side's queue: enemyRoles while side 1 still lives, ownRoles
				// otherwise.
				Queue<DBBattleFormt> queue = own ? enemyRoles : ownRoles;
				if (queue.Count > 0)
				{
					var side = own ? 2 : 1;
                    // Iterates a copy, because removing from Roles inside a foreach over Roles
                    // itself would throw.
                    var curRoles = new List<FightRole>(Roles);
					foreach (var role in curRoles)
					{
						if (role.Data.Side == side)
						{
							Roles.Remove(role);
                            ComDeleteRole com = new ComDeleteRole();
                            com.to = role.Data.Rid;
                            SendCmd(com);
						}
					}
					// Before the next wave enters, each living survivor loses every buff not
					// marked AlwaysExist.
					foreach (var role in Roles)
					{
						if (!role.Data.ALive)
							continue;
                        role.Data.BuffStore.ForEach((buff) =>
                        {
                            if (!buff.AlwaysExist)
                            {
                                buff.End();
                            }
                        });
					}


					DBBattleFormt format = queue.Dequeue();
					// Only a new enemy formation counts as a new wave; a fresh own formation keeps
					// the wave number.
					if (side == 2)
						CurrentWave += 1;
					FightDebug.Log("=========下波入场=========");
					CreateFormatRole(format, (byte)side);
                    Eventer.OnFightStart.Emit();
				}
				else
				{
					// No formation left, so the side still alive wins. Death counts cover only
					// roles still in Roles; a replaced wave had its roles removed, so its dead are
					// not counted.
					Fighting = false;
					ComEndFight com = new ComEndFight();
					com.fightId = FightId;
					com.winSide = own ? 1 : 2;
					com.totalRound = TotalRound;
					com.RedDeath = Roles.FindAll((role) =>
					{
						return role.Data.Side == 1 && !role.Data.ALive;
					}).Count;
					com.buleDeath = Roles.FindAll((role) =>
					{
						return role.Data.Side == 2 && !role.Data.ALive;
					}).Count;
					// EndCmd is set before OnFightEnd fires and before Clear sends the same
					// command.
					EndCmd = com;
					Eventer.OnFightEnd.Emit(own);
					FightDebug.Log("=========战斗结束=========");
					Clear(com);
				}
			}
		}

		/// <summary>
		/// Ends the fight at once with the other side winning: side 2 gives winSide 1, and any
		/// other value gives winSide 2. OnFightEnd is emitted with false in every case.
		/// </summary>
		public void InitiativeFail(int side)
		{
			Fighting = false;
			ComEndFight com = new ComEndFight();
			com.fightId = FightId;
			com.totalRound = TotalRound;
			com.totalRound = TotalRound;
			com.winSide = side == 2 ? 1 : 2;
			com.RedDeath = Roles.FindAll((role) =>
			{
				return role.Data.Side == 1 && !role.Data.ALive;
			}).Count;
			com.buleDeath = Roles.FindAll((role) =>
			{
				return role.Data.Side == 2 && !role.Data.ALive;
			}).Count;
			EndCmd = com;
			Eventer.OnFightEnd.Emit(false);
			FightDebug.Log("=========战斗结束=========");
			Clear(com);
		}

		/// <summary>
		/// Puts a follow-up formation on the field for one side. Unlike CreateFightRole it picks no
		/// entry role and does not rerun InitRoleOperateValue, so the new roles keep the action
		/// value of 0 set in BattleRoleToRoleData. Their suit, captain and passive skills run in
		/// CreateRolesInit after the init command is sent.
		/// </summary>
		private void CreateFormatRole(DBBattleFormt format, byte side)
        {
            var initCom = new ComInitFight();
            initCom.curWave = CurrentWave;
            initCom.playType = PlayType;
            initCom.roles = new List<BattleRole>();
            List<FightRoleData> roles = new List<FightRoleData>();
            
            foreach (var role in format.team)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, format.leadpos, side, PlayType));
                initCom.roles.Add(role);
            }

            foreach (var role in format.systeam)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, format.leadpos, side, PlayType));
                initCom.roles.Add(role);
            }

            var b = side == 1 ? OwnBackup : EnemyBackup;
            b.Clear();
            foreach (var role in format.backupteam)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                b.Add(role);
            }

            foreach (var roleData in roles)
            {
                var r = new FightRole();
                r.Initialize(roleData);
                AddRole(r);
            }

            SendCmd(initCom);
            CreateRolesInit(roles);
        }

        /// <summary>
        /// Any side value other than 1 counts as side 2.
        /// </summary>
        protected (bool own, bool enemy) SideALive()
        {
            bool own = false;
            bool enemy = false;
            Roles.ForEach((role) =>
            {
                if (role.Data.ALive)
                {
                    if (role.Data.Side == 1)
                        own = true;
                    else
                        enemy = true;
                }
            });
            return (own, enemy);
        }

        public bool IsEnd()
        {
            return !Fighting;
        }

        /// <summary>
        /// The end command is sent last, after roles, AI, events and tasks have been cleared.
        /// </summary>
        public virtual void Clear(ComEndFight end)
        { 
            for (int i = 0; i < Roles.Count; i++)
            {
                Roles[i].Clear();
            }

            FightAI.Clear();
            Eventer.Clear();
            Roles.Clear();

            LastActionRole = null;

            TaskMgr?.Clear();

            SendCmd(end);
        }

        /// <summary>
        /// Empty hook that runs between the init command and the skill passes.
        /// </summary>
        public void BeforeStart()
        { 
        }


        /// <summary>
        /// Besides the two suit skill ids, each equipment skill with a non-zero id and level also
        /// goes through AddSuitSkill, so those skills must be configured with the Suit type too.
        /// </summary>
        private void EmitSuitSkill()
        {
            FightDebug.Log("计算装备套装技...");
            Roles.ForEach((role) =>
            {
                if (role.Data.MainSuitSkill != 0)
                    AddSuitSkill(role, role.Data.MainSuitSkill);
                if (role.Data.SubSuitSkill != 0)
                    AddSuitSkill(role, role.Data.SubSuitSkill);
                foreach (var equipSkillInfo in role.Data.EquipsSkillInfo)
                {
                    if (equipSkillInfo.skillid == 0 || equipSkillInfo.lv == 0)
                    {
                        continue;
                    }
                        
                    AddSuitSkill(role, equipSkillInfo.skillid, equipSkillInfo.lv);
                }
            });
        }

        /// <summary>
        /// The type check comes after AddSkill. A skill of another type therefore stays on the role
        /// but is not emitted, and an error is logged; Suit skills are emitted with argument 0, as
        /// in the other pre-fight passes.
        /// </summary>
        public void AddSuitSkill(FightRole role, int skillId, int lv = 1)
        {
            FightDebug.Log($"添加套装技能{skillId} lv={lv}");
            var skill = role.AddSkill(skillId, lv) as FightSkill;
            if (skill == null) return;
            if (skill.SkillConf.Type == (int)SkillType.Suit)
            {
                skill.Emit(0);
            }
            else
            {
                FightDebug.Error($"套装技能{skillId}配置错误,Type应该为SkillType.Suit=2");
            }    
        }

        /// <summary>
        /// Emits a skill only for roles flagged Captain whose captain skill id survived the
        /// play-type filter, and only when its config has the Captain type.
        /// </summary>
        public void EmitCaptainSkill()
        {
            FightDebug.Log("计算队长技...");
            Roles.ForEach((role) =>
            {
                if (role.Data.Captain && role.Data.CaptainSkillId != 0)
                {
                    var skill = role.AddSkill(role.Data.CaptainSkillId) as FightSkill;
                    if (skill?.SkillConf.Type == (int)SkillType.Captain)
                    {
                        skill.Emit(0);
                    }
                }
            });
        }

        /// <summary>
        /// Emits every skill on each role whose config has the Passive type.
        /// </summary>
        public void EmitPassiveSkill()
        {
            FightDebug.Log("计算战前被动技...");
            Roles.ForEach((role) =>
            {
                foreach (var pair in role.Data.Skills)
                {
                    if (pair.Value != null && pair.Value.SkillConf.Type == (int)SkillType.Passive)
                    {
                        pair.Value.Emit(0);
                    }
                }
            });
        }

        /// <summary>
        /// Sorts by speed, highest first, and scales each action value against the fastest role.
        /// The fastest role's speed ratio is 1, so it starts at exactly 100 and acts first. Roles
        /// must not be empty.
        /// </summary>
        public void InitRoleOperateValue()
        {
            Roles.Sort((a, b) =>
            {
                return -a.Data.Speed.Value.CompareTo(b.Data.Speed.Value);
            });

            var firstSpeed = Roles[0].Data.Speed.Value;
            Roles.ForEach((role) =>
            {
                var newOp = role.Data.Speed.Value / firstSpeed * 100;
                role.ModifyOperateValue(newOp);
            });
        }

        /// <summary>
        /// OnInit is called before the role is added to Roles.
        /// </summary>
        public void AddRole(FightRole role)
        {
            role.OnInit(this);
            Roles.Add(role);
        }

        /// <summary>
        /// Routes by the first digit of the decimal id. Ids starting with 1 or 9 read the attack
        /// table by level; 2, 3 and 4 read the after-attack, buff and passive tables, which ignore
        /// skillLv, so 31005 goes to SkillBuff. Any other leading character, such as the minus sign
        /// of a negative id, returns null and is logged.
        /// </summary>
        public object GetSkillConfig(int SkillId, int skillLv = 1)
        {
            string id = SkillId.ToString();
            object res = null;
            switch (id[0])
            {
                //普攻
                case '1':
                case '9':
                    res = GC.SkillAtk.Get(SkillId, skillLv);
                    break;
                //追加技能
                case '2':
                    res = GC.SkillAfteratk.GetOrDefault(SkillId);
                    break;
                //增益技能
                case '3':
                    res = GC.SkillBuff.GetOrDefault(SkillId);
                    break;
                //被动技能
                case '4':
                    res = GC.SkillPassive.GetOrDefault(SkillId);
                    break;

            }
            
            if (res == null)
            {
                FightDebug.Log("GetSkillConfig 时候配置获取失败="+ id);
            }
            return res;
        }

        /// <summary>
        /// The InRound guard keeps a nested call from counting a second round or starting a second
        /// turn.
        /// </summary>
        private void StartNewRound()
        {
            if (InRound)
                return;
            InRound = true;
            TotalRound += 1;
            TurnRound();
        }

        /// <summary>
        /// Chooses who acts. A role at 100 or more acts now; if none has reached 100, every action
        /// value is advanced and TurnRound calls itself to pick again.
        /// </summary>
        private void TurnRound()
        {
            var (actionRole, waitingRoleRid) = GetActionRole();
            // A queued NextAtkRole overrides the normal pick while it is alive, and it is cleared
            // either way.
            if (NextAtkRole != null && NextAtkRole.Data.ALive) actionRole = NextAtkRole;
            NextAtkRole = null;


            if (actionRole != null)
            {
                Roles.ForEach((role) =>
                {
                    role.SyncOperateValue();
                });

                actionRole.StartAction();
                Eventer.OnRoundStart.Emit(actionRole);


				var (own, enemy) = SideALive();

                // A role that cannot act gets a stun tip. Input is requested only when the role
                // can act and both sides still have living roles. Otherwise the turn ends at once
                // through OnLastActionRoleActionStop, which works on LastActionRole, and that
                // chain starts the next round.
                var canCtl = actionRole.CanAtk();
                //眩晕状态
                if (!canCtl)
                {
                    ComEffectTips effectTips = new ComEffectTips();
                    effectTips.type = EffectTipsType.EffectTipsStun;
                    effectTips.to = actionRole.Data.Rid;
                    SendCmd(effectTips);
                }
                if (canCtl && own && enemy)
				{
                    ComWaitInputSkill com = new ComWaitInputSkill();
                    com.side = actionRole.Data.Side;
                    com.curRound = TotalRound;
                    Eventer.OnWaitInputSkill.Emit();
                   
                    SendCmd(com);
                }
                else
                {
                    OnLastActionRoleActionStop();
                }
            }
            else
            {
                // No role is ready: sort by action value, then speed, both descending, and take
                // the first living role as leader. Each role gains (100 minus the leader's value)
                // times its speed over the leader's speed. A leader at 60 with speed 100 reaches
                // 100, while another at 50 with speed 200 becomes 50 + 40 * 2 = 130. Dead roles
                // advance too, and at least one role must be alive.
                Roles.Sort((a, b) =>
                {
                    int res = a.Data.Operate.Value.CompareTo(b.Data.Operate.Value);
                    if (res != 0)
                        return -res;
                    return -a.Data.Speed.Value.CompareTo(b.Data.Speed.Value);
                });
				FightRole firstRole = null;
				foreach (var role in Roles)
				{
					if (role.Data.ALive)
					{
						firstRole = role;
						break;
					}
				}
				var firstOperateValue = firstRole.Data.Operate.Value;
                var firstSpeed = firstRole.Data.Speed.Value;
                Roles.ForEach((role) =>
                {
                    var newOp = role.Data.Operate.Value + (100 - firstOperateValue) * (role.Data.Speed.Value / firstSpeed);
                    role.ModifyOperateValue(newOp);
				});
                TurnRound();
            }
        }

        /// <summary>
        /// Returns the first living role at 100 or more in action-value order, plus the Rid of the
        /// entry right behind it, whether or not that entry is alive or ready, or 0 when there is
        /// none. TurnRound uses only the role.
        /// </summary>
        private (FightRole currentActionRole, int waitingRoleRid) GetActionRole()
        { 
            FightRole roleA = null;
            FightRole roleB = null;
            //行动值相同的角色随机先后：每次排序每个角色只取一次随机数，比较结果才前后一致
            var tieRands = new Dictionary<FightRole, int>();
            // Each draw advances the shared seed, so how many tied roles get compared affects
            // every later Rand result.
            int TieRand(FightRole role) => tieRands.TryGetValue(role, out var rand) ? rand : tieRands[role] = Rand(1, 100);
            Roles.Sort((a, b) =>
            {
                int r = -a.Data.Operate.Value.CompareTo(b.Data.Operate.Value);
                if (r != 0)
                    return r;
                else if (TieRand(a) != TieRand(b))
                {
                    return TieRand(a).CompareTo(TieRand(b));
                }
                else
                {
                    // Roles tied on both action value and draw fall back to Rid, which keeps the
                    // order total.
                    return a.Data.Rid.CompareTo(b.Data.Rid);
                }
            });
            for (int i = 0; i < Roles.Count; i++)
            {
                var role = Roles[i];
                if (role.Data.ALive && role.Data.Operate.Value >= 100)
                {
                    if (roleA == null)
                    {
                        roleA = role;
                        continue;
                    }
                }
                if (roleA != null && roleB == null)
                {
                    roleB = role;
                    break;
                }
            }

            return (roleA, roleB == null ? 0 : roleB.Data.Rid);
        }

        /// <summary>
        /// skillId must be a key in LastActionRole's skill dictionary. Active skills raised by
        /// passives during the main skill are queued while RoleEmitSkilling is set and fired after
        /// OnSkillEnd. The turn then ends, which may start the next round inside this same call.
        /// </summary>
        public void EmitSkill(int skillId, int targetRid)
        {
            FightDebug.Log($">>>>>>>> {LastActionRole.Data.UniqueId} 使用技能 skillid={skillId} 选择了Rid: {targetRid}");
            FightSkill skill = LastActionRole.Data.Skills[skillId];
            InitRoleSkillInfo();
            RoleEmitSkilling = true;
            Eventer.OnSkillStart.Emit(LastActionRole, skill.SkillConf.Id);
            LastActionRole.EmitSkill(skillId, targetRid);
            RoleEmitSkilling = false;
            Eventer.OnSkillEnd.Emit(LastActionRole, skill.SkillConf.Id);
            EmitPassiveMainSkill();
            OnLastActionRoleActionStop();
        }

        private void EmitPassiveMainSkill()
        {
            // Works on a snapshot and clears afterwards. RoleEmitSkilling is already false here,
            // so AddPassiveMainSkill calls made while these skills fire run at once instead of
            // being queued.
            foreach (var kv in ReadyEmitSkills.ToArray())
            {
                (FightRole role, int target) = kv.Key;
                int skillId = kv.Value;
                EmitPassiveMainSkill(role, skillId, target);
            }
            ReadyEmitSkills.Clear();
        }

        /// <summary>
        /// A target of 0 means none was given: the AI predicts one from the level-1 attack config
        /// and the side's last selected target.
        /// </summary>
        public void AddPassiveMainSkill(FightRole role, int skillId, int target = 0)
        {
            if (target == 0)
            {
                var conf = GC.SkillAtk.Get(skillId, 1);
                target = FightAI.PredictTarget(role, conf, GetLastSelectTarget(role.Data.Side));

            }
            if (RoleEmitSkilling)
            {
                ReadyEmitSkills.Add((role, target), skillId);
            }
            else
                EmitPassiveMainSkill(role, skillId, target);
        }

        /// <summary>
        /// Skipped if the role cannot attack at that moment. The target becomes the side's last
        /// selection either way. A skill the role already owns is flagged BeatBack before it is
        /// emitted; a missing one is first added at level 1 with the extra flag set.
        /// </summary>
        private void EmitPassiveMainSkill(FightRole role, int skillId, int target)
        {
            if (!role.CanAtk())
                return;

            FightDebug.Log($"角色【{role.Data.Rid}】释放被动触发主动技{skillId}");
            SetLastSelectTarget(role.Data.Side, target);
            if (role.Data.Skills.TryGetValue(skillId, out var skill))
            {
                skill.BeatBack = true;
                role.EmitSkill(skillId, target);
            }
            else
            {
                role.AddSkill(skillId, 1, true);
                role.EmitSkill(skillId, target);
            }
        }
        
        /// <summary>
        /// While an after-attack record is open, commands are collected into it instead of going to
        /// FightLog, so effects raised during a skill end up inside that skill's record.
        /// </summary>
        public void SendCmd(object cmd)
        {
            var battleCmd = FightCmdUtil.GetBattleCmd(cmd);
            if (curSkillAfterAtk == null)
            {
                FightLog.OnFightCmdOut(battleCmd);
            }
            else
            { 
                curSkillAfterAtk.comList.Add(battleCmd);
            }
        }

        /// <summary>
        /// Opening a main record while another is open pushes the outer record, together with its
        /// after-attack record, onto the stack; SendMainSkillLog restores them.
        /// </summary>
        public void SetMainSkillLog(ComSkillAtk skillAtk)
        {
            if (curSkillLog != null)
                outerSkillLogs.Push((curSkillLog, curSkillAfterAtk));
            curSkillLog = skillAtk;
        }

        /// <summary>
        /// Replaces the open after-attack record; with null targets its target array stays unset.
        /// From here until SendMainSkillLog, SendCmd collects commands into this record.
        /// </summary>
        public void CreateAfterSkillLog(List<FightRole> targets)
        {
            curSkillAfterAtk = new ComSkillAfterAtk();
            if (targets == null)
                return;
            curSkillAfterAtk.target = new int[targets.Count];
            
            for (int i = 0; i < targets.Count; i++)
            {
                curSkillAfterAtk.target[i] = targets[i].Data.Rid;
            }
        }

        /// <summary>
        /// Adds the after-attack record to the open main record, so SetMainSkillLog must have run
        /// first.
        /// </summary>
        public void PacketAfterSkillLog()
        {
            curSkillLog.comList.Add(curSkillAfterAtk);
        }

        /// <summary>
        /// Restores the outer pair before sending. If the outer skill had an after-attack record
        /// open, SendCmd adds the nested record to it; a top-level record goes to FightLog.
        /// </summary>
        public void SendMainSkillLog()
        {
            var skillLog = curSkillLog;
            curSkillLog = null;
            curSkillAfterAtk = null;
            if (outerSkillLogs.Count > 0)
                (curSkillLog, curSkillAfterAtk) = outerSkillLogs.Pop();
            SendCmd(skillLog);
        }
        /// <summary>
        /// Does nothing when no main skill record is open.
        /// </summary>
        public void SetMainSkillParam(int param)
        {
            if (curSkillLog != null)
                curSkillLog.param = param;
        }
        /// <summary>
        /// Clearing InRound before OnRoundEnd is what lets StartNewRound begin the next round. The
        /// turn loop continues through this call chain until input is awaited or the fight ends.
        /// </summary>
        public void OnLastActionRoleActionStop()
        {
            LastActionRole.StopAction();
            Eventer.OnRoundEnd.Emit(LastActionRole);
            ComStopAction com = new ComStopAction();
            com.from = LastActionRole.Data.Rid;
            SendCmd(com);
            InRound = false;
            OnRoundEnd();
        }

        /// <summary>
        /// Read and cleared by the next TurnRound.
        /// </summary>
        public void SetNextAtkRole(FightRole role)
        {
            NextAtkRole = role;
        }

        public virtual void OnRoundEnd()
        {
            // The fight-end check comes first, so a new round starts only if the fight is still
            // running after any wave change.
            CheckFightEnd();
            if (!IsEnd())
            {
                StartNewRound();
            }
        }

        /// <summary>
        /// Runs the suit, captain and passive passes only for the roles of a new wave, and each Rid
        /// must match a role already in Roles. Unlike Start, it does not call InitRoleSkillInfo.
        /// </summary>
        public void CreateRolesInit(List<FightRoleData> roles)
        {
            foreach (var roleData in roles)
            {
                FightRole role = Roles.Find(o => o.Data.Rid == roleData.Rid);
                if (role.Data.MainSuitSkill != 0)
                    AddSuitSkill(role, role.Data.MainSuitSkill);
                if (role.Data.SubSuitSkill != 0)
                    AddSuitSkill(role, role.Data.SubSuitSkill);
                foreach (var equipSkillInfo in role.Data.EquipsSkillInfo)
                {
                    if (equipSkillInfo.skillid == 0 || equipSkillInfo.lv == 0)
                    {
                        continue;
                    }

                    AddSuitSkill(role, equipSkillInfo.skillid, equipSkillInfo.lv);
                }
                if (role.Data.Captain && role.Data.CaptainSkillId != 0)
                {
                    var skill = role.AddSkill(role.Data.CaptainSkillId) as FightSkill;
                    if (skill?.SkillConf.Type == (int)SkillType.Captain)
                    {
                        skill.Emit(0);
                    }
                }

                foreach (var pair in role.Data.Skills)
                {
                    if (pair.Value != null && pair.Value.SkillConf.Type == (int)SkillType.Passive)
                    {
                        pair.Value.Emit(0);
                    }
                }
            }
        }

        /// <summary>
        /// Any side other than 1 reads the blue value.
        /// </summary>
        public int GetLastSelectTarget(int side)
        {
            return side == 1 ? RedLastSelectTarget : BlueLastSelectTarget;
        }

        public void SetLastSelectTarget(int side, int rid)
        {
            if (side == 1)
                RedLastSelectTarget = rid;
            else
                BlueLastSelectTarget = rid;
        }

        /// <summary>
        /// Only ComWaitInputSkill is checked, and every other command type is accepted. A skill
        /// input fails if its round differs from TotalRound or its skill id does not resolve to a
        /// SkillAtkData config, for example any id not starting with 1 or 9. Auto input is checked
        /// against the id that LastActionRole.GetNextSkillId returns.
        /// </summary>
        public void CheckInputCmd(BattleCmd cmd, Action<bool> cb)
        {
            switch (cmd.cmdtype)
            {
                case nameof(ComWaitInputSkill):
                    {
                        ComWaitInputSkill skillInput = FightCmdUtil.PasreCmd(cmd) as ComWaitInputSkill;
                        FightDebug.Log($"当前回合数{TotalRound}");
                        FightDebug.Log($"指令验证 ComWaitInputSkill:auto ={skillInput.auto},curRound = {skillInput.curRound},skillId ={skillInput.skillId}side ={skillInput.side}");
                        if (skillInput.curRound != TotalRound)
                        {
                            cb.Invoke(false);
                            return;
                        }
                        if (skillInput.auto)
                        {
                            int skillId = LastActionRole.GetNextSkillId();
                            skillInput.skillId = skillId;
                        }
                        var conf = GetSkillConfig(skillInput.skillId, 1) as cfg.Game.SkillAtkData;
                        if (conf == null)
                        {
                            cb.Invoke(false);
                            return;
                        }
                    }
                    break;
            }
            cb.Invoke(true);
        }

        /// <summary>
        /// Applies a skill input without repeating the checks in CheckInputCmd. A manual target
        /// becomes the side's last selection, and auto input takes the role's next skill. Either
        /// way the AI then predicts a target from that selection, and the predicted target is both
        /// stored and used.
        /// </summary>
        public void OnViewInputCmd(BattleCmd cmd)
        {
            switch (cmd.cmdtype)
            {
                case nameof(ComWaitInputSkill):
                    {
                        ComWaitInputSkill skillInput = FightCmdUtil.PasreCmd(cmd) as ComWaitInputSkill;
                        if (skillInput.auto)
                        {
                            int skillId = LastActionRole.GetNextSkillId();
                            skillInput.skillId = skillId;
                        }
                        else
                        {
                            SetLastSelectTarget(LastActionRole.Data.Side, skillInput.target);
                        }
                        var conf = GetSkillConfig(skillInput.skillId, 1) as cfg.Game.SkillAtkData;
                        var predictTarget = FightAI.PredictTarget(LastActionRole, conf, GetLastSelectTarget(LastActionRole.Data.Side));
                        SetLastSelectTarget(LastActionRole.Data.Side, predictTarget);
                        EmitSkill(skillInput.skillId, predictTarget);
                    }
                    break;
            }
        }

        /// <summary>
        /// The seed falls in 1..100000, since Random.Next excludes its upper bound.
        /// </summary>
        private void InitRandSeed()
        {
            var rand = new Random();
            RandSeed = rand.Next(1, 100000 + 1);
        }

        /// <summary>
        /// Linear congruential step that keeps the seed in 0..233279. Scaling seed / 233280 to max
        /// - min + 1 values and adding min gives a result in min..max inclusive. Seed 1 becomes
        /// 58598, so Rand(1, 100) gives floor(0.2512 * 100 + 1) = 26.
        /// </summary>
        public int Rand(int min, int max)
        {
            RandSeed = (RandSeed * 9301 + 49297) % 233280;
            return (int)Math.Floor(RandSeed / 233280.0 * (max - min + 1) + min);
        }

        /// <summary>
        /// Skips members with an empty heroID and appends the rest to roles in team order.
        /// </summary>
        public static void LoadRoles(ref List<FightRoleData> roles, System.Collections.Generic.List<BattleRole> team, int leadpos, int side, int playType)
        {
            foreach (var role in team)
            {
                if (string.IsNullOrEmpty(role.heroID))
                    continue;
                roles.Add(BattleRoleToRoleData(role, leadpos, side, playType));
            }
        }

        /// <summary>
        /// Missing property keys read as 0. Hp and speed are truncated to int, and current hp comes
        /// from currhp rather than the hp property. Pos is stored one higher than battleRole.pos,
        /// while Captain compares the unshifted pos with leadpos.
        /// </summary>
        public static FightRoleData BattleRoleToRoleData(BattleRole battleRole, int leadpos, int side, int playType)
        {
            var frole = new FightRoleData();
            var conf = GC.Hero.Get(battleRole.heroID);
            frole.HeroID = battleRole.heroID;
            frole.OnlyId = battleRole.oid;
            frole.Rid = battleRole.tid;
            frole.Side = (byte)side;
            frole.Pos = (byte)(battleRole.pos + 1);
            frole.Level = battleRole.lv;
            frole.Star = battleRole.star;
            frole.Race = (byte)conf.Race;
            frole.Name = conf.Name;
            frole.Operate = new AttributeNumeric(0);

            TryGetProperty(battleRole.property, "hp", out float hp);
            TryGetProperty(battleRole.property, "speed", out float speed);
            TryGetProperty(battleRole.property, "atk", out float atk);
            TryGetProperty(battleRole.property, "def", out float def);
            TryGetProperty(battleRole.property, "cri", out float cri);
            TryGetProperty(battleRole.property, "cridam", out float cridam);
            TryGetProperty(battleRole.property, "effhit", out float effhit);
            TryGetProperty(battleRole.property, "effre", out float effre);
            TryGetProperty(battleRole.property, "losthold", out float losthold);
            TryGetProperty(battleRole.property, "understand", out float understand);
            TryGetProperty(battleRole.property, "damre", out float damre);
            TryGetProperty(battleRole.property, "causedam", out float causedam);
            TryGetProperty(battleRole.property, "treadd", out float treadd);
            TryGetProperty(battleRole.property, "betreadd", out float betreadd);
            frole.MaxHp = new AttributeNumeric((int)hp);
            frole.Hp = new FixedNumeric(battleRole.currhp);
            frole.Speed = new AttributeNumeric((int)speed);
            frole.Atk = new AttributeNumeric(atk);
            frole.Def = new AttributeNumeric(def);
            frole.Critical = new AttributeNumeric(cri);
            frole.CriticalPower = new AttributeNumeric(cridam);
            frole.EffectHit = new AttributeNumeric(effhit);
            frole.EfectResist = new AttributeNumeric(effre);
            // losthold and understand add a base of 150 to the given value, so a missing losthold
            // becomes 150.
            losthold += 150;
            frole.LostHold = new AttributeNumeric(losthold);
            understand += 150;
            frole.UnderStand = new AttributeNumeric(understand);
            frole.DamRe = new AttributeNumeric(damre);
            frole.CauseDam = new AttributeNumeric(causedam);
            frole.TreAdd = new AttributeNumeric(treadd);
            frole.BeTreAdd = new AttributeNumeric(betreadd);
            frole.IntuitionCauseDam = new AttributeNumeric(0);
            frole.SincereCauseDam = new AttributeNumeric(0);
            frole.EmpathyCauseDam = new AttributeNumeric(0);
            frole.DutyCauseDam = new AttributeNumeric(0);
            frole.IntuitionDamRe = new AttributeNumeric(0);
            frole.SincereDamRe = new AttributeNumeric(0);
            frole.EmpathyDamRe = new AttributeNumeric(0);
            frole.DutyDamRe = new AttributeNumeric(0);
            frole.TargetLostHpCritDam = new AttributeNumeric(0);
            frole.TargetLostHpCauseDam = new AttributeNumeric(0);
            frole.TargetCurrentHpCritDam = new AttributeNumeric(0);
            frole.ExtraDmg = new AttributeNumeric(0);
            frole.BeatBackCauseDam = new AttributeNumeric(0);
            frole.SuckBlood = new AttributeNumeric(0);
            frole.RebirthHpAdd = new AttributeNumeric(0);
            frole.RebirthOperateAdd = new AttributeNumeric(0);
            frole.CritDamRe = new AttributeNumeric(0);

            frole.Skill1TreAdd = new AttributeNumeric(0);
            frole.Skill2TreAdd = new AttributeNumeric(0);
            frole.Skill3TreAdd = new AttributeNumeric(0);
            frole.Skill4TreAdd = new AttributeNumeric(0);
            frole.Skill1CritCauseDam = new AttributeNumeric(0);
            frole.Skill2CritCauseDam = new AttributeNumeric(0);
            frole.Skill3CritCauseDam = new AttributeNumeric(0);
            frole.Skill4CritCauseDam = new AttributeNumeric(0);
            frole.Skill1HitAdd = new AttributeNumeric(0);
            frole.Skill2HitAdd = new AttributeNumeric(0);
            frole.Skill3HitAdd = new AttributeNumeric(0);
            frole.Skill4HitAdd = new AttributeNumeric(0);

            frole.MainSuitSkill = battleRole.mainSuitSkill;
            frole.SubSuitSkill = battleRole.subSuitSkill;
            frole.Captain = battleRole.pos == leadpos;
            frole.CaptainSkillId = 0;
            frole.IsBoss = battleRole.isboos != 0;
            frole.MonsterID = battleRole.monsterid;
            // The captain skill is kept only when its level-1 config exists and the play type is
            // not listed as unavailable. Otherwise CaptainSkillId stays 0 and both captain passes
            // skip the role.
            var captainConf = GC.SkillAtk.Get(battleRole.captainSkill, 1);
            if (captainConf != null)
            {
                List<int> unavailables = captainConf.UnavailablePlayTypes;
                if (unavailables.Count == 0 || !unavailables.Contains(playType))
                    frole.CaptainSkillId = battleRole.captainSkill;
            }

            foreach (var skillData in battleRole.normalSkill)
            {
                Skill skill = new Skill()
                {
                    skillid = skillData.skillID,
                    lv = skillData.skillLv
                };
                frole.SkillsInfo.Add(skill);
            }
            foreach (var skillData in battleRole.equipSkill)
            {
                Skill skill = new Skill()
                {
                    skillid = skillData.skillID,
                        lv = skillData.skillLv
                };
                frole.EquipsSkillInfo.Add(skill);
            }

            return frole;
        }

        /// <summary>
        /// Loads team, then systeam, the same order CreateFightRole uses; backup members are not
        /// loaded.
        /// </summary>
        public static void LoadRoles(ref List<FightRoleData> roles, DBBattleFormt formt, byte side, int playType)
        {
            LoadRoles(ref roles, formt.team, formt.leadpos,side, playType);
            LoadRoles(ref roles, formt.systeam, formt.leadpos, side, playType);
        }
        
        /// <summary>
        /// A missing key yields value 0, because TryGetValue leaves v at its default.
        /// </summary>
        private static bool TryGetProperty(Dictionary<string, int> list, string name, out float value)
        {
            bool res = list.TryGetValue(name, out int v);
            value = v;
            return res;
        }
    }
}
