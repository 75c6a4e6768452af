/*
 * A single fighter in a turn-based battle: it keeps its own role data, health, skills, buffs and
 * passives, and sends every state change to the client as commands through the fight controller.
 * Initialize must run before OnInit, and OnInit before any other call, because OnInit sets the
 * controller that skill lookup, commands and events all go through. A turn runs StartAction, which
 * picks a target, sends skill info and fires buff round-start hooks, and later StopAction, which
 * counts down cooldowns, buff durations and passive cooldowns and then zeroes the action value.
 * Damage and healing go through ReceiveDamage and ReceiveCure, which raise health events and
 * handle death. The private cdSkill list holds the ids of skills whose cooldown reached zero in
 * StopAction until the next StartAction flags them for display and empties it.
 */
using System;
using System.Collections.Generic;
using cfg.Game;
using Debug = System.Diagnostics.Debug;

namespace HotUpdateScripts
{
    public class FightRole
    {
        /// <summary>
        /// Set by Initialize to a new FightRoleData built from the passed data, not to the passed
        /// object itself.
        /// </summary>
        public FightRoleData Data; //角色数据

        /// <summary>
        /// Built from Data.Hp in Initialize; IsDead, DeathDmg and ReceiveDamage all read its Value.
        /// </summary>
        public HealthPoint CurrentHealth; //角色当前生命值

        /// <summary>
        /// Set in OnInit; skill configs, target choice, events and client commands are all reached
        /// through it.
        /// </summary>
        public FightBase FightBase;

        /// <summary>
        /// 展示的技能列表
        /// </summary>
        public List<int> ShowSkills = new List<int>();

        /// <summary>
        /// 当前回合前攻击过自己的人
        /// </summary>
        public List<int> LastAttacks = new List<int>();

        /// <summary>
        /// 当回合增加cd的技能列表
        /// </summary>
        private List<int> cdSkill = new List<int>();


        /// <summary>
        /// Does nothing; Initialize and then OnInit do all setup.
        /// </summary>
        public FightRole()
        {
            
        }

        /// <summary>
        /// 初始化角色信息
        /// </summary>
        /// <param name="pData"></param>
        public void Initialize(FightRoleData pData)
        {
            // Every later step in this method reads the new object, so it must come first.
            Data = new FightRoleData(pData);
            CurrentHealth = new HealthPoint(Data.Hp);
            CurrentHealth.Reset();
            // Points both stores back at this role so their buffs and passives can reach the role
            // that owns them.
            Data.BuffStore.OwnerRole = this;
            Data.PassiveStore.OwnerRole = this;
        }

        public void OnInit(FightBase fightBase)
        {
            FightBase = fightBase;
            // For example, name "A" and Rid 3 give "[A&3]"; the log lines in this class use it.
            Data.UniqueId = $"[{Data.Name}&{Data.Rid}]";
            //初始化技能
            InitSkills();
            
        }

        public void OnFightStart()
        {
        }


        /// <summary>
        /// 加技能
        /// </summary>
        private void InitSkills()
        {
            // A role that already has skills keeps them, so running OnInit again does not rebuild
            // skills.
            if (Data.Skills.Count > 0)
            {
                //已经加载过技能了
                return;
            }
            // ShowSkills follows the order of SkillsInfo; index 0 serves as the fallback skill in
            // StartAction and GetNextSkillId.
            foreach (Skill sinfo in Data.SkillsInfo)
            {
                // Only skills whose config is found get shown.
                if (AddSkill(sinfo.skillid, sinfo.lv) != null)
                    ShowSkills.Add(sinfo.skillid);
            }
        }

        /// <summary>
        /// Returns the role's FightSkill for the id, creating it on first use; returns null when no
        /// SkillAtkData config exists for the id and level.
        /// </summary>
        public object AddSkill(int skillId, int skillLv = 1, bool isBeatBack = false)
        {
            // The as cast also gives null when the config exists but is of another type, so both
            // cases take the error branch.
            var skillConfig = FightBase.GetSkillConfig(skillId, skillLv) as SkillAtkData;
            if (skillConfig == null)
            {
                FightDebug.Error($"找不到技能配置 ID={skillId},Lv={skillLv}");
                return null;
            }
            if (!Data.Skills.TryGetValue(skillId, out FightSkill curSkill))
            {
                curSkill = new FightSkill(this, skillConfig, skillLv);
                Data.Skills.Add(skillId, curSkill);
                curSkill.BeatBack = isBeatBack;
                return curSkill;
            }

            // A skill that already exists keeps its level and config even if skillLv differs; only
            // the BeatBack flag is overwritten.
            curSkill.BeatBack = isBeatBack;
            return curSkill;
        }
        
        /// <summary>
        /// 开始行动
        /// </summary>
        public void StartAction(int next = 0)
        {
            FightDebug.Log($"{Data.UniqueId}开始回合");
            // Records this role as the last to act before anything else in the turn runs.
            FightBase.LastActionRole = this;
            ComStartAction actionCmd = new ComStartAction();
            actionCmd.from = Data.Rid;
            actionCmd.curRound = FightBase.TotalRound;

            // 选择目标
            //取得第一个技能
            var conf = FightBase.GetSkillConfig(ShowSkills[0], 1) as SkillAtkData;
            // The target is predicted with the first shown skill's level 1 config and the side's
            // previous pick, and stored back so the next pick on this side sees it; ShowSkills
            // must be non-empty here.
            var lastTarget = FightBase.GetLastSelectTarget(Data.Side);
            actionCmd.target = FightBase.FightAI.PredictTarget(this, conf, lastTarget);
            FightBase.SetLastSelectTarget(Data.Side, actionCmd.target);
            foreach (int skillId in ShowSkills)
            {
                var fightSkill = Data.Skills[skillId];
                var skillInfo = new ComSkillInfo();
                skillInfo.skillId = skillId;
                skillInfo.lv = fightSkill.SkillLv;
                skillInfo.cd = fightSkill.CD;
                skillInfo.maxCd = fightSkill.MaxCD;
                // True only for skills whose cooldown hit zero during the last StopAction.
                skillInfo.showEffect = cdSkill.Contains(skillId);
                actionCmd.skillInfo.Add(skillInfo);
            }

            //buff
            Data.BuffStore.ForEach(buff => { buff.OnRoundStart(); });

            // Sent after the buff hooks run; cdSkill is cleared only afterwards, so each ready
            // flag reaches the client once.
            FightBase.SendCmd(actionCmd);
            //清空cd消息
            cdSkill.Clear();
        }

        /// <summary>
        /// Sends the same per-skill level and cooldown list as StartAction, but with no target,
        /// round or ready flag, for cooldown changes outside the start of a turn.
        /// </summary>
        public void UpdateSkillInfo()
        {
            var actionCmd = new ComSkillCDAction();
            actionCmd.from = Data.Rid;
            foreach (int skillId in ShowSkills)
            {
                var fightSkill = Data.Skills[skillId];
                var skillInfo = new ComSkillInfo();
                skillInfo.skillId = skillId;
                skillInfo.lv = fightSkill.SkillLv;
                skillInfo.cd = fightSkill.CD;
                skillInfo.maxCd = fightSkill.MaxCD;
                actionCmd.skillInfo.Add(skillInfo);
            }

            FightBase.SendCmd(actionCmd);
        }

        /// <summary>
        /// 结束行动
        /// </summary>
        public void StopAction()
        {
            FightDebug.Log($"{Data.UniqueId}结束回合");
            
            //buff每个技能CD减1
            if (!Data.BuffStore.HasBuffTypes.Contains(BuffType.Uncd) && !Data.BuffStore.HasBuffTypes.Contains(BuffType.Uncdpro))
            {
                // Cooldowns tick only when the role has neither Uncd nor Uncdpro.
                foreach (var skill in Data.Skills)
                {
                    // Only skills of type Normal tick down here.
                    if (skill.Value.SkillConf.Type == (int)SkillType.Normal)
                    {//只减绝招的cd
                        var cd = skill.Value.CD;
                        var newcd = skill.Value.MinusCD(1);
                        // Recorded only when this tick moved the value to zero: a cooldown going
                        // from 1 to 0 is added, one already at 0 stays 0 and is skipped.
                        if (cd != newcd && newcd == 0)
                        {
                            cdSkill.Add(skill.Value.SkillConf.Id);
                        }   
                    }
                }
            }
            //减少buff持续时间
            Data.BuffStore.ForEach(buff => { buff.MinusDuration(1); });
            // Every passive gets its cooldown refreshed at the end of each turn.
            Data.PassiveStore.ForEach(passive =>
            {
                passive.RefreshCD();
            });

            // Runs after the countdown loop, so that loop does not touch the value ResetCD leaves
            // on the skill used this turn; an id with no matching skill is skipped.
            if (Data.Skills.TryGetValue(Data.LastSkillId, out FightSkill skill1))
            {
                skill1.ResetCD();
            }
            
            //行动值归0
            ModifyOperateValue(0, true, true);
        }

        /// <summary>
        /// 改变行动值
        /// </summary>
        /// <returns></returns>
        public float ModifyOperateValue(float newNum, bool sendCmd = true, bool reset = false)
        {
            // Sets the base value; the returned number is Data.Operate.Value read after the
            // change.
            Data.Operate.SetBase(newNum);
            // Passing false changes the value without notifying the client.
            if (sendCmd)
                SyncOperateValue(reset);
            return Data.Operate.Value;
        }

        /// <summary>
        /// 同步行动值通知客户端
        /// </summary>
        public void SyncOperateValue(bool reset = false)
        {
            // Carries the role id, the current action value and the reset flag; StopAction sends
            // reset as true.
            ComModifyOperate cmd = new ComModifyOperate();
            cmd.to = Data.Rid;
            cmd.nv = Data.Operate.Value;
            cmd.reset = reset;
            
            FightBase.SendCmd(cmd);
        }

        /// <summary>
        /// 受到伤害
        /// </summary>
        /// <param name="DamageValue"></param>
        public void ReceiveDamage(FightRole from, float DamageValue, ISkill skill = null)
        {
            // Health drops before anything else, so the events and IsDead below see the new value.
            CurrentHealth.Minus(DamageValue);
            FightDebug.Log($"========接收伤害：{Data.UniqueId} 变化值={DamageValue} 当前血量={CurrentHealth.Value}");
            // Only attacks from the other side are recorded.
            if (from.Data.Side != Data.Side)
            {
                //反向记录谁受到攻击了
                if (LastAttacks.Contains(from.Data.Rid))
                {
                    // Removing then re-adding moves the attacker to the end, so the list has no
                    // duplicates and the latest attacker is last: [5, 7] attacked by 5 becomes [7,
                    // 5].
                    LastAttacks.Remove(from.Data.Rid);
                }
                LastAttacks.Add(from.Data.Rid);
            }
            // Raised on every hit, before any death handling.
            FightBase.Eventer.OnCurHpChange.Emit(from, this, skill);
            if (IsDead())
            {
                var afterSkill = skill as FightAfterSkill;
                // The after-skill id is 0 when the skill is null or not a FightAfterSkill; this
                // event fires even if the Feisi buff then keeps the role at 1 HP.
                FightBase.Eventer.OnDeathDmg.Emit(from, this, afterSkill?.AfterSkillConf.Id ?? 0, skill);
                //检查是否有免死
                if (Data.BuffStore.HasBuffTypes.Contains(BuffType.Feisi))
                {
                    //滞留在1
                    CurrentHealth.Hp.Set(1);
                }
                else
                {
                    // Only without Feisi does the role actually die and OnKill fire.
                    Dead();
                    FightBase.Eventer.OnKill.Emit(from, this, afterSkill?.AfterSkillConf.Id ?? 0, skill);   
                }
            }
        }

        /// <summary>
        /// Checks without changing anything whether dmg would kill: HP 100 with dmg 100 gives true,
        /// dmg 99 gives false.
        /// </summary>
        public bool DeathDmg(float dmg)
        {
            return CurrentHealth.Value <= dmg;
        }

        /// <summary>
        /// 接受治疗
        /// </summary>
        /// <param name="CureValue"></param>
        /// <returns></returns>
        public int ReceiveCure(FightRole from, float CureValue, FightAfterSkill skill = null)
        {
            // Unlike ReceiveDamage, the event fires before the log line, and no death or attacker
            // bookkeeping takes place.
            CurrentHealth.Add(CureValue);
            FightBase.Eventer.OnCurHpChange.Emit(from, this, skill);
            FightDebug.Log($"========接收治疗：{Data.UniqueId} 变化值={CureValue} 当前血量={CurrentHealth.Value}");

            // Returns the health value after the cure.
            return CurrentHealth.Value;
        }

        /// <summary>
        /// 是否能行动
        /// </summary>
        /// <returns></returns>
        public bool CanAtk()
        {
            // False when the role is dead, has any blocking buff, or has no skill info.
            if (!Data.ALive || HasDontAtkBuff() || Data.SkillsInfo.Count == 0)
                return false;
            return true;
        }

        private bool HasDontAtkBuff()
        {
            // Six buff types block action; Uncd is among them, so it both stops cooldown countdown
            // in StopAction and prevents acting.
            var buffTypes = Data.BuffStore.HasBuffTypes;
            //眩晕，冰冻，恐惧，嘲讽，石化冻结
            if (buffTypes.Contains(BuffType.Haste) || buffTypes.Contains(BuffType.Uncd) || buffTypes.Contains(BuffType.Freeze) ||
                buffTypes.Contains(BuffType.Taunt) || buffTypes.Contains(BuffType.Petrifaction) || buffTypes.Contains(BuffType.Stop))
                return true;
            return false;
        }

        /// <summary>
        /// 是否死亡
        /// </summary>
        /// <returns></returns>
        public bool IsDead()
        {
            // Zero counts as dead, not only negative values.
            return CurrentHealth.Value <= 0;
        }

        /// <summary>
        /// 角色死亡
        /// </summary>
        public void Dead()
        {
            // Buffs marked AlwaysExist stay in place; all others are ended. Health is left as it
            // is.
            Data.ALive = false;
            Data.BuffStore.ForEach(buff =>
            {
                if (!buff.AlwaysExist)
                {
                    buff.End();
                }
            });
            FightDebug.Log($"{Data.Rid}死亡");
        }


        /// <summary>
        /// 改变行动值
        /// </summary>
        /// <param name="value"></param>
        /// <returns>返回实际改变值</returns>
        public int ChangeActValue(float value)
        {
            // A positive value is added and returned truncated, so 12.7 returns 12.
            if (value > 0)
            {
                Data.Operate.AddBase(value);
                return (int)value;
            }
            else
            {
                // Zero and negative values land here; with Duel the action value cannot be lowered
                // and 0 is returned.
                if (Data.BuffStore.HasBuffTypes.Contains(BuffType.Duel)) return 0;
                // The returned amount is capped at the current value: value -30 with Operate at 20
                // returns 20, while MinusBase still receives 30.
                var minValue = Math.Min(value * -1, Data.Operate.Value);
                Data.Operate.MinusBase(value * -1);
                return (int) minValue;
            }
        }

        
        /// <summary>
        /// 取得下一个可用技能技能ID
        /// </summary>
        public virtual int GetNextSkillId()
        {
            // With CantSkill only the first shown skill is used.
            if(Data.BuffStore.HasBuffTypes.Contains(BuffType.CantSkill))
            {
                //沉默只能放普攻
                return ShowSkills[0];
            }
            // Scans from the end of ShowSkills, so later entries win: with [10, 20, 30], where 20
            // and 30 are Normal, 30 has cooldown 2 and 20 has cooldown 0, the result is 20.
            for (int i = ShowSkills.Count -1; i >=0; i--)
            {
                var skillId = ShowSkills[i];
                var curSkill = Data.Skills[skillId];
                if (curSkill.SkillConf.Type == (int)SkillType.Normal && curSkill.CD == 0)
                {
                    return skillId;
                }
            }

            // The first shown skill is the fallback when no Normal skill is ready.
            return ShowSkills[0];
        }

        /// <summary>
        /// 技能效果
        /// </summary>
        /// <param name="skillId"></param>
        /// <returns></returns>
        public FightAfterSkill GetAfterAtk(int skillId)
        {
            // Effect objects are built once per id, from the level 1 config, and cached in
            // Data.AfterSkills.
            if (!Data.AfterSkills.ContainsKey(skillId))
            {
                var skillConf = FightBase.GetSkillConfig(skillId, 1) as SkillAfteratkData;

                if (skillConf == null)
                {
                    FightDebug.Error($"子技能配置未null ID={skillId}");
                    return null;
                }
                FightAfterSkill afterSkill = null;
                // Maps the effect type to a handler class; several damage-like types share
                // FightDmgSkill, Corrosion and Coagulation share FightDpsByAddBuffSkill, and any
                // other type gets the base FightAfterSkill.
                switch (skillConf.Type)
                {
                    case SkillEffectType.Damage:
                    case SkillEffectType.Shieldco:
                    case SkillEffectType.Drop:
                    case SkillEffectType.Backsteal:
                    case SkillEffectType.Back:
                    case SkillEffectType.Power:
                    case SkillEffectType.Super:
                    case SkillEffectType.Barrier:
                    case SkillEffectType.Immobility:
                        //伤害
                        afterSkill = new FightDmgSkill(this, skillConf);
                        break;
                    case SkillEffectType.Treatment:
                    case SkillEffectType.Hot:
                        // 治疗
                        afterSkill = new FightTreSkill(this, skillConf);
                        break;
                    case SkillEffectType.Aver:
                        //平均分配回血
                        afterSkill = new FightAveTreSkill(this, skillConf);
                        break;
                    case SkillEffectType.OperatePro:
                        afterSkill = new FightRobProSkill(this, skillConf);
                        break;
                    case SkillEffectType.Buff:
                        afterSkill = new FightAddBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.Buffcd:
                        afterSkill = new FightBuffCDSkill(this, skillConf);
                        break;
                    case SkillEffectType.Cure:
                        afterSkill = new FightRemoveDebuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.Change:
                        afterSkill = new FightShiftBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.Passive:
                        afterSkill = new FightAddPasSkill(this, skillConf);
                        break;
                    case SkillEffectType.ReSkilllcd:
                        afterSkill = new FightSkillCDSkill(this, skillConf);
                        break;
                    case SkillEffectType.Actionadd:
                        afterSkill = new FightAddActValueSkill(this, skillConf);
                        break;
                    case SkillEffectType.Actiondraw:
                        afterSkill = new FightDrawActValueSkill(this, skillConf);
                        break;
                    case SkillEffectType.Randbuff:
                        afterSkill = new FightRandBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.Corrosion:
                        afterSkill = new FightDpsByAddBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.Operate:
                        afterSkill = new FightRoundSkill(this, skillConf);
                        break;
                    case SkillEffectType.Coagulation:
                        afterSkill = new FightDpsByAddBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.BuffSteal:
                        afterSkill = new FightStealBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.Resurrection:
                        afterSkill = new FightRebirthSkill(this, skillConf);
                        break;
                    case SkillEffectType.ReMaxSkillcd:
                        afterSkill = new FightSkillMaxCDSkill(this, skillConf);
                        break;
                    case SkillEffectType.BuffDamage:
                        afterSkill = new FightBuffDmgSkill(this, skillConf);
                        break;
                    case SkillEffectType.OurBuffChange:
                        afterSkill = new FightShiftOurAllBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.ActionTeamdraw:
                        afterSkill = new FightDrawActValueToTeamSkill(this, skillConf);
                        break;
                    case SkillEffectType.SpecialCure:
                        afterSkill = new FightSpecialTreSkill(this, skillConf);
                        break;
                    case SkillEffectType.Shield:
                        afterSkill = new FightAddShieldBuffSkill(this, skillConf);
                        break;
                    case SkillEffectType.TimeCure:
                        afterSkill = new FightBuffAddActValueSkill(this, skillConf);
                        break;
                    case SkillEffectType.Random:
                        afterSkill = new FightRandSkill(this, skillConf);
                        break;
                    default:
                        afterSkill = new FightAfterSkill(this, skillConf);
                        break;
                }

                // Nothing is cached when the config is missing, so a later call for that id looks
                // it up and logs the error again.
                Data.AfterSkills.Add(skillId, afterSkill);
            }

            return Data.AfterSkills[skillId];
        }

        /// <summary>
        /// 释放技能
        /// </summary>
        /// <param name="skillId"></param>
        /// <param name="targetRid"></param>
        public void EmitSkill(int skillId, int targetRid)
        {
            // An unknown id is logged and ignored, and LastSkillId stays unchanged.
            if (!Data.Skills.ContainsKey(skillId))
            {
                FightDebug.Log("不存在的技能"+skillId);
                return;
            }
            var skill = Data.Skills[skillId];
            // Set before Emit; StopAction uses it to reset this skill's cooldown.
            Data.LastSkillId = skillId;
            skill.Emit(targetRid);
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        public void Clear()
        {
            // Each item's own Clear runs before the containers are emptied; ShowSkills,
            // LastAttacks and health are not touched.
            foreach (var skill in Data.Skills) skill.Value.Clear();
            foreach (var skill in Data.AfterSkills) skill.Value.Clear();
            Data.BuffStore.ForEach(buff => { buff.Clear(); });
            Data.PassiveStore.ForEach(passive => { passive.Clear(); });
            Data.Skills.Clear();
            Data.AfterSkills.Clear();
            Data.BuffStore.Clear();
            Data.PassiveStore.Clear();
        }

        public override string ToString()
        {
            // Only the name, in brackets; the logs use UniqueId instead.
            return $"【{Data.Name}】";
        }

        /// <summary>
        /// Calls to this method are compiled away wherever DEBUG is not defined at the call site.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void PrintProperty()
        {
            FightDebug.Log($"--------------角色{Data.Rid}名：{Data.Name}开始打印属性---------------------------------");
            FightDebug.Log($"行动值 ={Data.Operate.Value}");
            FightDebug.Log($"最大生命 ={CurrentHealth.MaxValue}");
            FightDebug.Log($"当前生命 ={CurrentHealth.Value}");
            FightDebug.Log($"攻击 ={Data.Atk.Value}");
            FightDebug.Log($"防御 ={Data.Def.Value}");
            FightDebug.Log($"速度 ={Data.Speed.Value}");
            FightDebug.Log($"暴击率 ={Data.Critical.Value}");
            FightDebug.Log($"暴击伤害 ={Data.CriticalPower.Value}");
            FightDebug.Log($"效果命中 ={Data.EffectHit.Value}");
            FightDebug.Log($"效果抵抗 ={Data.EfectResist.Value}");
            FightDebug.Log($"失手率 ={Data.LostHold.Value}");
            FightDebug.Log($"会心率 ={Data.UnderStand.Value}");
            FightDebug.Log($"伤害减免 ={Data.DamRe.Value}");
            FightDebug.Log($"伤害提升 ={Data.CauseDam.Value}");
            FightDebug.Log($"治疗加成 ={Data.TreAdd.Value}");
            FightDebug.Log($"受疗加成 ={Data.BeTreAdd.Value}");
            FightDebug.Log($"吸血 ={Data.SuckBlood.Value}");
            FightDebug.Log($"--------------角色{Data.Rid}名：{Data.Name}结束打印属性---------------------------------");
        }
    }
}
