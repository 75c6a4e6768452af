/*
 * Selects targets for sub-skills, driven by GetAfterSkillTarget in four steps. From builds a
 * candidate list from the configured source, and Where applies the configured conditions, which
 * may drop candidates or reject the cast. Order then sorts by one rule and Limit keeps the first
 * N. From reads the passive store and parent skills to resolve targets tied to a source skill.
 * RoleCheck tests one role against a key=value condition set, and CheckCondition tests battle-wide
 * state such as wave, round and survivors.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HotUpdateScripts
{
    /// <summary>
    /// 目标选择，区分大乱斗，好友等
    /// </summary>
    class FightTarget
    {
        /// <summary>
        /// From 和 Where
        /// </summary>
        /// <param name="roles"></param>
        /// <param name="skill"></param>
        /// <returns></returns>
        public static List<FightRole> From(List<FightRole> roles, FightAfterSkill skill)
        {
            switch (skill.AfterSkillConf.From)
            {
                // Passive-linked sources look up the passive whose id is the sub-skill's
                // SourceSkillId and take the role that triggered it or the role it targeted; if
                // either lookup fails, an error is logged and an empty list is returned.
                case (int)AfterSkillFromType.TriggerPassiveFrom://被动触发者
                    if (skill.OwnerRole.Data.PassiveStore.TryGetPassive(skill.SourceSkillId, out var tmpFightPassive)
                        && tmpFightPassive.TriggerPassiveRole is  {} target)
                    {
                        return new List<FightRole>(){target};
                    }
                    else
                    {
                        FightDebug.Error("没有找到该子技能的SourceSkill 或者 该被动的触发者为null");
                        return new List<FightRole>();
                    }
                case (int)AfterSkillFromType.TriggerPassiveTarget://被动接收者
                    if (skill.OwnerRole.Data.PassiveStore.TryGetPassive(skill.SourceSkillId, out var tmpFightPassive2)
                        && tmpFightPassive2.TriggerPassiveTarget is {} target2)
                    {
                        return new List<FightRole>(){target2};
                    }
                    else
                    {
                        FightDebug.Error("没有找到该子技能的SourceSkill 或者 该被动的触发者为null");
                        return new List<FightRole>();
                    }
                default:
                {
                    // Sources tied to a parent skill need a positive SourceSkillId; when the
                    // parent cannot be found, or the source is a plain one, control falls through
                    // to the role-based overload below.
                    if (skill.SourceSkillId > 0)
                    {
                        if (skill.AfterSkillConf.From == (int)AfterSkillFromType.SourceSkillTarget) //选择连接父子链表上层子技能的目标
                        {
                            // A match in AfterSkills gives its Targets, otherwise a match in
                            // Skills gives its CurChildTargets; either is copied into a new list,
                            // so later filtering cannot alter the parent's list.
                            if (skill.OwnerRole.Data.AfterSkills.TryGetValue(skill.SourceSkillId, out var masterSkill)) return new List<FightRole>(masterSkill.Targets);
                            if (skill.OwnerRole.Data.Skills.TryGetValue(skill.SourceSkillId, out var masterSkill2)) return new List<FightRole>(masterSkill2.CurChildTargets);
                        }
                        else if (skill.AfterSkillConf.From == (int)AfterSkillFromType.ExceptSourceSkillTargetFriend) //选择连接父子链表上层子技能的目标的敌对阵营目标
                        {
                            if (skill.OwnerRole.Data.AfterSkills.TryGetValue(skill.SourceSkillId, out var masterSkill))
                            {
                                var actionRole = skill.OwnerRole;
                                // Keeps living roles on the owner's side that the parent sub-skill
                                // did not target.
                                return roles.FindAll(role => role.Data.ALive && !masterSkill.Targets.Contains(role) && role.Data.Side == actionRole.Data.Side);
                            }
                        }
                        else if (skill.AfterSkillConf.From == (int)AfterSkillFromType.ExceptSourceSkillTargetEnemy) //选择连接父子链表上层子技能的目标的友方阵营目标
                        {
                            if (skill.OwnerRole.Data.AfterSkills.TryGetValue(skill.SourceSkillId, out var masterSkill))
                            {
                                var actionRole = skill.OwnerRole;
                                // Keeps living roles on the other side that the parent sub-skill
                                // did not target.
                                return roles.FindAll(role => role.Data.ALive && !masterSkill.Targets.Contains(role) && role.Data.Side != actionRole.Data.Side);
                            }
                        }
                    }
                    return From(roles, skill.OwnerRole, skill.AfterSkillConf.From);
                }
            }
        }
        
        /// <summary>
        /// 根据角色找目标
        /// </summary>
        /// <param name="roles"></param>
        /// <param name="actionRole"></param>
        /// <param name="from">推荐用skillConfig.from；这种更留有扩展性</param>
        /// <returns></returns>
        public static List<FightRole> From(List<FightRole> roles, FightRole actionRole , int from)
        {
            //---更新当前目标,这个逻辑有点曲线救国，理论上所有目标应该从服务器过来，客户端组除可见信息外就不会自己random
            //以上不现实，为了方便客户端组测试，所以自动随机目标
            int selectTarget = actionRole.FightBase.GetLastSelectTarget(actionRole.Data.Side);
            
            // selectTarget is the last chosen target's Rid for the owner's side; the PlayerChoose
            // and except-choose sources compare against it.
            switch (from)
            {
                case (int)AfterSkillFromType.All: //所有目标
                    // Returns the caller's list itself, dead roles included, so the in-place
                    // filtering done later in Where edits that same list.
                    return roles;
                case (int)AfterSkillFromType.Friend: //我方目标
                    return roles.FindAll(role => role.Data.ALive && role.Data.Side == actionRole.Data.Side);
                case (int)AfterSkillFromType.Enemy: //敌方目标
                    return roles.FindAll(role => role.Data.ALive && role.Data.Side != actionRole.Data.Side);
                case (int)AfterSkillFromType.Self: //自身
                    return new List<FightRole> {actionRole};
                case (int)AfterSkillFromType.PlayerChoose: //默认目标--逻辑是：如果我类目标已经死亡，就选择下一个目标；否则不改变目标
                {
                    var target = roles.Find(role => selectTarget == role.Data.Rid);
                    
                    if (target == null || !target.Data.ALive)
                    {
                        // The result holds only the role with the predicted Rid, so it is empty
                        // when no role carries it.
                        var newTargetRid = actionRole.FightBase.FightAI.PredictGeneralSkillTarget(actionRole);
                        return roles.FindAll(role => role.Data.Rid == newTargetRid);
                    }
                    else
                    {
                        // While the pick lives, every living role on its side is returned with the
                        // pick moved to the front, and List.Sort being unstable, the others keep
                        // no guaranteed order. For a pick with Rid 5 among Rids 3, 5 and 7, the
                        // result starts with 5.
                        var roleList = roles.FindAll(role => role.Data.ALive && target.Data.Side == role.Data.Side);
                        roleList.Sort((a,b) =>
                        {
                            if (a.Data.Rid == selectTarget) return -1;
                            if (b.Data.Rid == selectTarget) return 1;
                            return 0;
                        });
                        return roleList;    
                    }
                    
                    
                }
                case (int)AfterSkillFromType.FriendExceptSelf: //我的队友
                    return roles.FindAll(role => role.Data.ALive && role.Data.Side == actionRole.Data.Side && role != actionRole);
                case (int)AfterSkillFromType.EnemyExceptChoose: //非默认目标的敌方目标
                    // Drops whichever living enemy holds the last selected Rid; if that pick is on
                    // the owner's own side, no enemy is dropped.
                    return roles.FindAll(role => role.Data.ALive && role.Data.Side != actionRole.Data.Side && selectTarget != role.Data.Rid);
                case (int)AfterSkillFromType.FriendExceptChoose: //非默认目标的我方目标
                    return roles.FindAll(role => role.Data.ALive && role.Data.Side == actionRole.Data.Side && selectTarget != role.Data.Rid);
                case (int)AfterSkillFromType.FriendDead: //死亡的我方目标
                    return roles.FindAll(role => !role.Data.ALive && role.Data.Side == actionRole.Data.Side);
                case (int)AfterSkillFromType.FriendIncludeDead: //非存活我方随机t目标
                    // Every role on the owner's side, living or dead.
                    return roles.FindAll(role => role.Data.Side == actionRole.Data.Side);
                case (int)AfterSkillFromType.LastAttackMe: //击杀我的来源（目标,击杀者可能有挂血伤，所以最好找上一次攻击，其id存最后，用for倒着找）
                    // LastAttacks is scanned from its end, so the most recent attacker still alive
                    // wins. The lookup uses all battle roles rather than the candidate list. With
                    // no living attacker, every living enemy is returned.
                    for (int i = actionRole.LastAttacks.Count - 1; i >= 0; i--)
                    {
                        var targetId= actionRole.LastAttacks[i];
                        var target = actionRole.FightBase.Roles.Find(r => r.Data.Rid == targetId);
                        if (target != null && target.Data.ALive)
                        {
                            return new List<FightRole>{target};   
                        }
                    }
                    return roles.FindAll(role => role.Data.ALive && role.Data.Side != actionRole.Data.Side);
                default:
                    // Unknown source values yield no targets.
                    return new List<FightRole>();
            }
        }

        /// <summary>
        /// Applies each condition dictionary in the skill's Where list. Only the first key of a
        /// dictionary picks its mode. A Self key tests the owner and rejects the cast on failure,
        /// an Enemy or AttrThan key removes failing candidates from roles in place, and any other
        /// first key filters nothing. Every dictionary then goes through CheckCondition for wave,
        /// round and survivor rules, and the result is true only if candidates remain.
        /// </summary>
        public static bool Where(List<FightRole> roles, FightAfterSkill skill)
        {
            // No configured conditions means the cast is allowed whatever the candidates, even an
            // empty list.
            if (skill.AfterSkillConf.Where.Count == 0)
                return true;
            
            var args = skill.Where;
            var ownerRole = skill.OwnerRole;
            // Removal walks this snapshot, so roles can be edited without disturbing the loop.
            var originRoles = new List<FightRole>(roles);
            foreach (var arg in args)
            {
                foreach (var pair in arg)
                {
                    var key = pair.Key;
                    if (key.StartsWith("Self"))
                    {
                        // The whole dictionary is checked, so a Self first key still applies every
                        // other key in it to the owner.
                        if (!RoleCheck(ownerRole, arg, ownerRole))
                            return false;
                    }else if (key.StartsWith("Enemy") || key.StartsWith("AttrThan"))
                    {
                        foreach (var role in originRoles)
                        {
                            if (!RoleCheck(role, arg, ownerRole))
                            {
                                roles.Remove(role);
                            }
                        }
                    }
                    // Only the first key the dictionary yields is inspected.
                    break;
                }
                
                if (!CheckCondition(arg, ownerRole, ownerRole.FightBase))
                    return false;
            }
            // Filtering that removes every candidate fails the cast; for example, two enemies that
            // both fail an EnemyHpproless check leave roles empty and return false.
            return roles.Count > 0;
        }
        
        /// <summary>
        /// Tests one role against every key of a condition dictionary and fails on the first key
        /// that does not hold; unknown keys pass. The value is parsed as an int once: an unparsable
        /// value becomes 0 for numeric keys, while the text keys compare the raw string. The owner
        /// is the reference for side and attribute comparisons.
        /// </summary>
        public static bool RoleCheck(FightRole role, Dictionary<string, string> args, FightRole ownerRole)
        {
            foreach (var pair in args)
            {
                var key = pair.Key;
                if (string.IsNullOrEmpty(key))
                    continue;
                var valueStr = pair.Value;
                var isNum = int.TryParse(valueStr, out var value);
                switch (key)
                {
                    //单体引用类
                    case "Target":
                        // Target 1 requires the owner's side, 2 the other side, and 3 the owner
                        // itself; any other number passes.
                        if (value == 1 && role.Data.Side != ownerRole.Data.Side)
                            return false;
                        if (value == 2 && role.Data.Side == ownerRole.Data.Side)
                            return false;
                        if (value == 3 && role.Data.Rid != ownerRole.Data.Rid)
                            return false;
                        break;
                    //MonsterId类    
                    case "SelfMonsterID":
                    case "EnemyMonsterID":
                    case "FriendMonsterID":
                    case "MonsterID":
                        // Compared as text, so the value must match the role's MonsterID in its
                        // ToString form exactly.
                        if (role.Data.MonsterID.ToString() != valueStr)
                            return false;
                        break;
                    //英雄id类    
                    case "SelfHeroID":
                    case "EnemyHeroID":
                    case "FriendHeroID":
                    case "HeroID":
                        if (role.Data.HeroID != valueStr)
                            return false;
                        break;
                    //Side类目标检测    
                    case "Side":
                        // A non-numeric Side value parses to 0 and is compared as such.
                        if (role.Data.Side != value)
                            return false;
                        break;
                    //血量检测类
                    case "SelfHpproGreater":
                    case "EnemyHpproGreater":
                    case "FriendHpproGreater":
                    case "HpproGreater":
                        // If the Hp property cannot be read the check passes; otherwise a value of
                        // 50 requires more than 50, so exactly 50 fails.
                        if (FightProperty.TryGetValue(role, RoleAE.Hp, out float p1))
                        {
                            if (p1 <= value)
                                return false;
                        }

                        break;
                    case "SelfHpproless":
                    case "EnemyHpproless":
                    case "FriendHpproless":
                    case "Hpproless":
                        // Mirror check: a value of 50 requires less than 50, and an unreadable Hp
                        // passes.
                        if (FightProperty.TryGetValue(role, RoleAE.Hp, out float p2))
                        {
                            if (p2 >= value)
                                return false;
                        }
                        break;
                    //buff检测类
                    case "SelfHasBuff":
                    case "EnemyHasBuff":
                    case "FriendHasBuff":
                    case "HasBuff":
                        bool has = false;
                        int overlayMin = 0;
                        int overlayMax = 0;
                        // OverlayNum n sets both bounds to n. OverlayMin then overrides the lower
                        // bound and requires OverlayMax, so OverlayMin 2 with OverlayMax 4 accepts
                        // stacks of 2 to 4. With both bounds at 0, any stack count matches.
                        if (FightUtils.TryGetInt(args, "OverlayNum", out int overlayNum))
                        {
                            overlayMin = overlayMax = overlayNum;
                        }
                        if (FightUtils.TryGetInt(args, "OverlayMin", out int overlayMinValue))
                        {
                            overlayMin = overlayMinValue;
                            if (!FightUtils.TryGetInt(args, "OverlayMax", out overlayMax))
                            {
                                FightDebug.Error("参数配置错误OverlayMin和OverlayMax必须一起使用");
                                return false;
                            }
                            if (overlayMin > overlayMax)
                            {
                                FightDebug.Error("参数配置错误OverlayMin值必须小于OverlayMax");
                                return false;
                            }
                        }
                        role.Data.BuffStore.ForEach(buff =>
                        {
                            if (isNum)
                            {
                                // Numeric values above 100 match a buff id and values up to 100
                                // match a buff effect; a non-numeric value matches the BuffType
                                // name, with the overlay bounds ignored.
                                if ((value > 100 && buff.BuffConf.Id == value) ||
                                    (value <= 100 && buff.BuffConf.Effect == value))
                                {
                                    if (((overlayMin == overlayMax) && (overlayMax == 0)) || ((buff.OverlapNum >= overlayMin) && (buff.OverlapNum <= overlayMax)))
                                    {
                                        has = true;
                                    }
                                }
                            }
                            else
                            {
                                if (buff.BuffConf.BuffType.ToString() == valueStr)
                                {
                                    has = true;
                                }
                            }
                        });
                        if (!has)
                            return false;
                        break;
                    
                    case "SelfNoBuff":
                    case "EnemyNoBuff":
                    case "FriendNoBuff":
                    case "NoBuff":
                        // Uses the same buff matching as HasBuff but without overlay bounds, and
                        // any matching buff fails the check.
                        bool has2 = false;
                        role.Data.BuffStore.ForEach(buff =>
                        {
                            if (isNum)
                            {
                                if ((value > 100 && buff.BuffConf.Id == value) || (value <= 100 && buff.BuffConf.Effect == value))
                                {
                                    has2 = true;
                                }
                            }
                            else
                            {
                                if (buff.BuffConf.BuffType.ToString() == valueStr)
                                {
                                    has2 = true;
                                }
                            }
                        });
                        if (has2)
                            return false;
                        break;
                    //状态类检测
                    case "SelfRoleALive":
                    case "EnemyRoleALive":
                    case "FriendRoleALive":
                    case "RoleALive":
                        if (role.Data.HeroID != valueStr)
                            return false;
                        if(!role.Data.ALive)
                            return false;
                        break;
                    case "AttrThanGreater":
                        // value names the property to compare. AttrThanGreater fails only when the
                        // owner's value is below the role's, so equal values pass, and if either
                        // value cannot be read the check passes.
                        if (FightProperty.TryGetValue(ownerRole, value, out float tmpOwnerValue) && FightProperty.TryGetValue(role, value, out float tmpCheckValue))
                        {
                            if (tmpOwnerValue < tmpCheckValue)
                            {
                                return false;
                            }
                        }
                        break;
                    case "AttrThanLess":
                        if (FightProperty.TryGetValue(ownerRole, value, out float tmpOwnerValueLess) && FightProperty.TryGetValue(role, value, out float tmpCheckValueLess))
                        {
                            // Mirror of the above: fails only when the owner's value exceeds the
                            // role's.
                            if (tmpOwnerValueLess > tmpCheckValueLess)
                            {
                                return false;
                            }
                        }
                        break;
                }
            }
            return true;
        }
        
        /// <summary>
        /// 根据表达式条件判断
        /// </summary>
        /// <param name="args"></param>
        /// <param name="ownerRole"></param>
        /// <param name="fightBase"></param>
        /// <returns>符合返回true，反之false</returns>
        public static bool CheckCondition(Dictionary<string, string> args, FightRole ownerRole ,FightBase fightBase)
        {
            // Tests battle-wide conditions in a dictionary and returns false on the first that
            // fails. Keys with non-integer values are logged and skipped, and keys other than
            // LeftSelf, the Wave keys and the Round keys are ignored, so role keys in the same
            // dictionary do not interfere.
            foreach (var pair in args)
            {
                var key = pair.Key;
                if (string.IsNullOrEmpty(key))
                    continue;
                var valueStr = pair.Value;
                if (!int.TryParse(valueStr, out int value))
                {
                    FightDebug.Error("角色检测参数格式不对" + key + "=" + valueStr);
                    continue;
                }

                switch (key)
                {
                    case "LeftSelf":
                        // LeftSelf fails as soon as any other living role exists on either side;
                        // its value must still parse as an integer, or the key is skipped.
                        bool leftSelf = true;
                        var selfRid = ownerRole.Data.Rid;
                        ownerRole.FightBase.Roles.ForEach(role =>
                        {
                            if (role.Data.ALive &&  role.Data.Rid != selfRid)
                                leftSelf = false;
                        });
                        if (!leftSelf)
                            return false;
                        break;
                    case "WaveEqual":
                        // Wave and round comparisons are strict: WaveLess 3 passes only in waves
                        // below 3, and WaveGreater 3 only in waves above 3.
                        if(fightBase.CurrentWave != value)
                            return false;
                        break;
                    case "WaveLess":
                        if(fightBase.CurrentWave >= value)
                            return false;
                        break;
                    case "WaveGreater":
                        if(fightBase.CurrentWave <= value)
                            return false;
                        break;
                    case "RoundEqual":
                        if(fightBase.TotalRound != value)
                            return false;
                        break;
                    case "RoundLess":
                        if(fightBase.TotalRound >= value)
                            return false;
                        break;
                    case "RoundGreater":
                        if(fightBase.TotalRound <= value)
                            return false;
                        break;
                }
            }
            return true;
        }
        
          
        /// <summary>
        /// 个体排序
        /// </summary>
        /// <param name="roles"></param>
        /// <param name="skill"></param>
        /// <returns></returns>
        public static List<FightRole> Order(List<FightRole> roles, FightAfterSkill skill)
        {
            // Sorts candidates in place by the first recognized key in the skill's Order
            // dictionary and returns at once. Unrecognized keys are skipped. With no recognized
            // key, or with at most one role, the list is returned untouched.
            if (roles.Count <= 1)
                return roles;
            var args = skill.Order;
            foreach (var pair in skill.Order)
            {
                var key = pair.Key;
                var value = pair.Value;
                switch (key)
                {
                    case "Rand":
                        // Shuffles by swapping each position, from the end, with one drawn from
                        // the battle's Rand over 0 to i.
                        for (int i = roles.Count - 1; i > 0; i--)
                        {
                            int j = roles[i].FightBase.Rand(0, i);
                            (roles[i], roles[j]) = (roles[j], roles[i]);
                        }
                        return roles;
                    case "PropertyUp":
                        // value is the property id; an unparsable id logs an error and leaves the
                        // order unchanged.
                        if (!int.TryParse(value, out int proType))
                        {
                            FightDebug.Error($"子技能{skill.AfterSkillConf.Id}Order参数不对,PropertyUp的值{value}格式不对");
                            return roles;
                        }
                        // The negated comparison gives descending order, so values 10, 30, 20
                        // become 30, 20, 10; PropertyDown below gives ascending order.
                        roles.Sort((role1, role2) =>
                        {
                            FightProperty.TryGetValue(role1, proType, out float v1);
                            FightProperty.TryGetValue(role2, proType, out float v2);
                            return -v1.CompareTo(v2);
                        });
                        return roles;
                    case "PropertyDown":
                        if (!int.TryParse(value, out int proType2))
                        {
                            FightDebug.Error($"子技能{skill.AfterSkillConf.Id}Order参数不对,PropertyUp的值{value}格式不对");
                            return roles;
                        }
                        roles.Sort((role1, role2) =>
                        {
                            FightProperty.TryGetValue(role1, proType2, out float v1);
                            FightProperty.TryGetValue(role2, proType2, out float v2);
                            return v1.CompareTo(v2);
                        });
                        return roles;
                    case "HasBuffUp": //debuff多的在前面
                        if (!int.TryParse(value, out int effect))
                        {
                            FightDebug.Error($"子技能{skill.AfterSkillConf.Id}Order参数不对,HasBuffUp的值{value}格式不对");
                            return roles;
                        }
                        // Counts each role's buffs with the given effect and puts higher counts
                        // first, so counts 1, 3, 0 become 3, 1, 0; HasBuffDown reverses this.
                        roles.Sort((role1, role2) =>
                        {
                            int num1 = 0, num2 = 0;
                            role1.Data.BuffStore.ForEach(buff =>
                            {
                                if (buff.BuffConf.Effect == effect)
                                    num1++;
                            });
                            role2.Data.BuffStore.ForEach(buff =>
                            {
                                if (buff.BuffConf.Effect == effect)
                                    num2++;
                            });
                            return -num1.CompareTo(num2);
                        });
                        return roles;
                    case "HasBuffDown":
                        if (!int.TryParse(value, out int effect2))
                        {
                            FightDebug.Error($"子技能{skill.AfterSkillConf.Id}Order参数不对,HasBuffDown的值{value}格式不对");
                            return roles;
                        }
                        roles.Sort((role1, role2) =>
                        {
                            int num1 = 0, num2 = 0;
                            role1.Data.BuffStore.ForEach(buff =>
                            {
                                if (buff.BuffConf.Effect == effect2)
                                    num1++;
                            });
                            role2.Data.BuffStore.ForEach(buff =>
                            {
                                if (buff.BuffConf.Effect == effect2)
                                    num2++;
                            });
                            return num1.CompareTo(num2);
                        });
                        return roles;
                }
            }
            return roles;
        }

        /// <summary>
        /// A positive Limit keeps only the first N roles after ordering, as a new list; a Limit of
        /// zero or below keeps all of them.
        /// </summary>
        public static List<FightRole> Limit(List<FightRole> roles, FightAfterSkill skill)
        {
            if (skill.AfterSkillConf.Limit > 0)
                return roles.Take(skill.AfterSkillConf.Limit).ToList();
            return roles;
        }

        /// <summary>
        /// Returns whether the sub-skill may fire, together with its final targets. An explicit
        /// target replaces the From step but still goes through Where, so it can be rejected. On
        /// rejection, the list is returned as Where left it, possibly partly filtered, with false.
        /// </summary>
        public static (bool,List<FightRole>) GetAfterSkillTarget(FightAfterSkill skill,FightRole target = null)
        {
            bool isEmit = false;
            List <FightRole> roles;
            if (target == null)
            {
                //1,FromList
                roles = new List<FightRole>(skill.OwnerRole.FightBase.Roles.ToArray());
                // The candidate pool is a fresh copy of all battle roles, so From and Where can
                // change it without touching FightBase.Roles.
                roles = FightTarget.From(roles,skill);
                //2,WhereList
                //3,OrderList
                //4,limitList
            }
            else
            {
                roles = new List<FightRole> {target};
            }
            
            //检测施放条件是否满足
            if (!FightTarget.Where(roles,skill))
            {
                return (isEmit,roles);
            }
            isEmit = true;
            
            //选择目标
            roles = FightTarget.Order(roles,skill);
            roles = FightTarget.Limit(roles,skill);
            
            // The log line lists each chosen role's unique id followed by a comma.
            var itemsStr = new System.Text.StringBuilder();
            foreach (var it in roles)
            {
                itemsStr.Append(it.Data.UniqueId+",");
            }
            FightDebug.Log($"{skill.OwnerRole.Data.UniqueId} 子技能 {skill.AfterSkillConf.Id} 选择了目标：{itemsStr.ToString()}");
            return (isEmit, roles);
        }
    }
}
