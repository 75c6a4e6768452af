/*
 * Validates the skill configuration tables and gathers readable error messages. AllSkillCheck
 * passes every main-skill record to MainSkillCheck, which checks the record's own fields and then
 * each listed child after-skill through AfterSkillCheck. That method checks effect arguments with
 * CheckAfterSkillArgu and then the follow-up lists with AfterSkillFollowCheck. All of these append
 * to one static StringBuilder that MainSkillCheck clears at its start, so every problem found
 * under a main skill becomes one entry in the static ErrorSkills list. Two static lists of effect
 * types decide which effects may appear only as follow-ups and which parents they may follow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cfg.Game;

namespace HotUpdateScripts;

public class FightSkillCheck
{
    /// <summary>
    /// AllSkillCheck returns this same instance, and both AllSkillCheck and AllBuffCheck clear it,
    /// so a list obtained earlier changes on the next call.
    /// </summary>
    private static List<string> ErrorSkills = new List<string>();
    /// <summary>
    /// Collects the messages for the main skill being checked. AfterSkillCheck appends to it
    /// without clearing, so when AfterSkillCheck is called directly its messages stay here until
    /// the next MainSkillCheck clears them.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Returns an empty list when every main skill passes; each failing main skill adds one entry.
    /// </summary>
    public static List<string> AllSkillCheck()
    {
        ErrorSkills.Clear();
        var allSkillAtks = FightBase.GC.SkillAtk.DataList;
        foreach (var skillAtk in allSkillAtks)
        {
            MainSkillCheck(skillAtk);
        }

        return ErrorSkills;
    }

    public static void MainSkillCheck(SkillAtkData skillAtk)
    {
        sb.Clear();
        if (skillAtk.Type < 0 || skillAtk.Type > 4)
        {
            sb.Append("Type值错误只能是0-4,");
        }

        if (skillAtk.Target < 0 || skillAtk.Target > 2)
        {
            sb.Append("Target值错误只能是0-2,");
        }

        // Types 0 and 1 require an Act value; other types may leave it empty.
        if ((skillAtk.Type == 0 || skillAtk.Type == 1) && string.IsNullOrEmpty(skillAtk.Act))
        {
            sb.Append("当Type为0或者1的时候,Act不能为空");
        }

        // Example: ChildSkill.Id = [101, 102] checks 101 first, with the extra first-position rule
        // on From, and then checks 102.
        var childSkill = skillAtk.ChildSkill.Id;
        if (childSkill.Count == 0)
        {
            sb.Append("ChildSkill不能为空");
        }
        else
        {
            for (int j = 0; j < childSkill.Count; j++)
            {
                var childSkillId = childSkill[j];
                var afterSkill = FightBase.GC.SkillAfteratk.GetOrDefault(childSkillId);
                if (afterSkill == null)
                {
                    sb.Append($"子技能{childSkillId}配置不存在");
                    // A missing child, or one with an append-type effect, skips AfterSkillCheck,
                    // so its arguments and follow-up lists are not examined.
                    continue;
                }

                // Types in appendEffectTypes build on another child skill's result, so they may
                // appear only as follow-ups, not directly in a main skill's child list.
                if (appendEffectTypes.Contains(afterSkill.Type))
                {
                    sb.Append($"子技能{childSkillId}的效果类型{afterSkill.Type}是基于其他子技能不能填在主技能里");
                    continue;
                }

                if (j == 0 && afterSkill.From > 7)
                {
                    sb.Append($"第一个子技能{childSkillId}的选敌目标不能小于7");
                }

                AfterSkillCheck(afterSkill);
            }
        }

        // A skill whose builder stayed empty records nothing; otherwise all its messages become
        // one entry prefixed with its Id.
        if (sb.Length > 0)
        {
            ErrorSkills.Add($"主技能ID={skillAtk.Id}:" + sb.ToString());
        }
    }

    public static void AfterSkillCheck(SkillAfteratkData skillAfteratk)
    {
        // An argument error is recorded but does not stop the checks below.
        if (!CheckAfterSkillArgu(skillAfteratk, out var errorLog))
        {
            sb.Append(errorLog);
        }


        // Only direct self-reference is rejected. Follow-up ids are looked up one level deep and
        // are not passed back into AfterSkillCheck, so their own arguments and follow-ups are not
        // checked on this path. The early return skips every follow-up check for this skill.
        if (skillAfteratk.FollowSK.Contains(skillAfteratk.Id) || skillAfteratk.SucFollowSK.Contains(skillAfteratk.Id) ||
            skillAfteratk.FailFollowSK.Contains(skillAfteratk.Id))
        {
            sb.Append($"子技能{skillAfteratk.Id}的 释放成功后续子技能,效果生效或者效果失败后续子技能都不能填自己，会造成死循环");
            return;
        }

        AfterSkillFollowCheck(skillAfteratk, skillAfteratk.FollowSK, "释放成功后续");
        AfterSkillFollowCheck(skillAfteratk, skillAfteratk.SucFollowSK, "效果生效后续");
        AfterSkillFollowCheck(skillAfteratk, skillAfteratk.FailFollowSK, "效果失败后续");
    }

    /// <summary>
    /// Checks each id in one follow-up list against the parent after-skill's type. content names
    /// the list being checked and is used only in messages.
    /// </summary>
    private static void AfterSkillFollowCheck(SkillAfteratkData skillAfteratk, List<int> skills, string content)
    {
        foreach (var id in skills)
        {
            var childSkill = FightBase.GC.SkillAfteratk.GetOrDefault(id);
            if (childSkill == null)
            {
                sb.Append($"子技能{skillAfteratk.Id} {content}子技能 {id}配置不存在");
                continue;
            }

            // 杀死目标获取BUFF has its own rule: it may follow only a RemoveBuff parent. It also skips
            // the general append-type test below, even though it is in appendEffectTypes.
            if (childSkill.Type == SkillEffectType.杀死目标获取BUFF)
            {
                if (skillAfteratk.Type != SkillEffectType.RemoveBuff)
                {
                    sb.Append(
                        $"子技能{skillAfteratk.Id} {content}子技能 {id} 的类型{childSkill.Type}只能配在SkillEffectType ={SkillEffectType.RemoveBuff}的子技能后");
                }

                continue;
            }

            // Example: a PUSH parent with a 引爆可引爆的BUFF follow-up passes. An AddBuff parent with
            // the same follow-up is reported, because AddBuff is not in dmgEffectTypes.
            if (appendEffectTypes.Contains(childSkill.Type) && !dmgEffectTypes.Contains(skillAfteratk.Type))
            {
                sb.Append($"子技能{skillAfteratk.Id} {content}子技能 {id} 的类型{childSkill.Type}只能配在伤害类型的的子技能后");
                continue;
            }
        }
    }

    /// <summary>
    /// Returns false with the first problem found for the effect type, and true otherwise. Types
    /// without a case here, and ChangeEnergy, 转化buff效果 and 技能直接克制计算, accept any argument list.
    /// </summary>
    public static bool CheckAfterSkillArgu(SkillAfteratkData skillAfteratk, out string errorLog)
    {
        errorLog = string.Empty;
        var arg = skillAfteratk.Argu;
        switch (skillAfteratk.Type)
        {
            case SkillEffectType.PUSH:
            case SkillEffectType.RemoveBuff:
            case SkillEffectType.AddSpecialBuff:
                // Counts of 0 or 1 pass because of the Count > 1 term. Any larger count must be a
                // multiple of 3, so 3 and 6 pass while 2, 4 and 5 fail.
                if (arg.Count % 3 != 0 && arg.Count > 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} [属性来源][属性类型][属性值] 3个参数一组";
                    return false;
                }

                break;
            case SkillEffectType.被动技能:
                if (arg.Count != 3)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} [passiveId][回合数][CD] 3个参数一组";
                    return false;
                }

                // Besides having exactly three arguments, the first argument must name an existing
                // passive config; the round and CD values are not range-checked.
                var conf = FightBase.GC.SkillPassive.GetOrDefault(arg[0]);
                if (conf == null)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，参数1的被动技能{arg[0]}配置不存在";
                    return false;
                }

                break;
            case SkillEffectType.AddBuff:
                if (arg.Count != 4)
                {
                    errorLog = $"子技能效果参数配置错误 ID={skillAfteratk.Id},AddBuff类型参数[buffid,概率,层数,回合数]";
                    return false;
                }

                // Only the buff id is checked for existence; probability, stacks and rounds are
                // not range-checked.
                if (!HasBuff(arg[0]))
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，参数1的buffID={arg[0]}配置不存在";
                    return false;
                }

                break;
            case SkillEffectType.ChangeEnergy:
                break;
            case SkillEffectType.多驱散:
                if (arg.Count < 3)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} 最少三个参数";
                    return false;
                }

                // The first argument sets how the values from index 2 on are read. A value of 1
                // means buff effect types limited to 0-4; any other value means buff ids that must
                // exist. Example: [1, 0, 2, 5] fails at 5, while [0, 0, 2001] passes only if buff
                // 2001 exists.
                int t = arg[0];
                int tp = arg[1];
                for (int i = 2; i < arg.Count; i++)
                {
                    int tar = arg[i];
                    if (t == 1)
                    {
                        if (tar < 0 || tar > 4)
                        {
                            errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} buff效果类型只有0-4";
                            return false;
                        }
                    }
                    else
                    {
                        if (!HasBuff(tar))
                        {
                            errorLog = $"子技能{skillAfteratk.Id}效果参数不对，第{i + 1}个参数的buffID={tar}配置不存在";
                            return false;
                        }
                    }
                }

                break;
            case SkillEffectType.移除堆叠buff:
                if (arg.Count < 4)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type}[BUFF效果:0/BUFFID:1][buff类型/buffID][移除数量-1为所有][移除成功概率]4个参数";
                    return false;
                }

                break;
            case SkillEffectType.转化buff效果:
                break;
            case SkillEffectType.偷取BUFF:
                if (arg.Count < 3)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type}[BUFF效果类型][单个目标偷取数量-1为所有][所有目标偷取数量-1为所有]3个参数";
                    return false;
                }

                break;
            case SkillEffectType.转嫁BUFF给敌方:
            case SkillEffectType.转嫁BUFF给友方:
                if (arg.Count < 2)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type}[BUFF效果类型][转嫁数量-1为所有]2个参数";
                    return false;
                }

                break;
            case SkillEffectType.BUFF攻击转嫁:
            case SkillEffectType.击杀恢复生命:
            case SkillEffectType.消耗HP:
                if (arg.Count != 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type}[千分数]1个参数一组";
                    return false;
                }

                break;
            case SkillEffectType.恢复CD状态技能:
            case SkillEffectType.施放CD技能:
                // Same rule with pairs: counts 0, 1, 2 and 4 pass, while 3 and 5 fail.
                if (arg.Count % 2 != 0 && arg.Count > 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type}[技能编号][cd]2个参数一组";
                    return false;
                }

                break;
            case SkillEffectType.伤害类型转换:
            case SkillEffectType.消耗HP追加伤害:
                if (arg.Count % 3 != 0 && arg.Count > 1)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} [属性来源][属性类型][属性值] 3个参数一组第一组为最大伤害限制";
                    return false;
                }

                break;
            case SkillEffectType.增益状态更多时回复:
                // Needs an even count of at least 4: two leading values followed by
                // [buffId][probability] pairs. Example: with 6 arguments, the loop checks the buff
                // ids at indices 2 and 4.
                if (arg.Count % 2 != 0 || arg.Count < 4)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type}[层数][回合数] [buffId][概率]...[buffId][概率]最少四个参数";
                    return false;
                }

                for (int i = 2; i < arg.Count; i += 2)
                {
                    var id = arg[i];
                    if (!HasBuff(id))
                    {
                        errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},第{i + 1}参数对应的buff配置没有";
                        return false;
                    }
                }

                break;
            case SkillEffectType.引爆可引爆的BUFF:
                if (arg.Count < 5)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},[buffid,概率,层数,回合数,取值千分数]最少五个参数";
                    return false;
                }

                break;
            case SkillEffectType.技能直接克制计算:
                break;
            case SkillEffectType.杀死目标获取BUFF:
                if (arg.Count != 5)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},[buffid, 概率, 层数, 回合数, 取值千分数]最少五个参数";
                    return false;
                }

                if (!HasBuff(arg[0]))
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},第一个参数对应的buffID={arg[0]}配置不存在";
                    return false;
                }

                break;
            case SkillEffectType.最小回复干预:
            case SkillEffectType.最大回复干预:
            case SkillEffectType.取消血量回复效果:
            case SkillEffectType.恢复血量回复效果:
                if (arg.Count < 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},[千分数]最少1个参数";
                    return false;
                }

                break;
            case SkillEffectType.没有血量百分比伤害效果:
            case SkillEffectType.没有血量数值伤害效果:
                if (arg.Count % 3 != 0 && arg.Count > 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} [属性来源][属性类型][属性值] 3个参数一组";
                    return false;
                }

                break;
            case SkillEffectType.没有血量的伤害:
            case SkillEffectType.没有血量的治疗:
                // Groups of four: counts 0, 1, 4 and 8 pass, while 2, 3, 5 and 6 fail.
                if (arg.Count % 4 != 0 && arg.Count > 1)
                {
                    errorLog =
                        $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type} [属性来源][转化属性类型][属性类型][属性值] 3个参数一组";
                    return false;
                }

                break;
            case SkillEffectType.弹珠作用:
                if (arg.Count != 6)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},参数[buff效果类型][千分比][buffid,概率,层数,回合数]6个参数";
                    return false;
                }

                // Here the buff id is the third argument, after the buff effect type and the ratio
                // value.
                if (!HasBuff(arg[2]))
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},第3个参数对应的buffID={arg[2]}配置不存在";
                    return false;
                }

                break;
            case SkillEffectType.RebirthByHP:
                // Reported as an error whatever the arguments, so every after-skill of this type
                // fails the check.
                errorLog = $"子技能{skillAfteratk.Id}效果参数还没确定，效果类型={skillAfteratk.Type}";
                return false;
            case SkillEffectType.移除技能效果:
                if (arg.Count != 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},[千分数]1个参数";
                    return false;
                }
                break;
            case SkillEffectType.增加技能效果:
                if (arg.Count != 1)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},[千分数]1个参数";
                    return false;
                }
                break;
            case SkillEffectType.伤害阈值降低:
                if (arg.Count == 0)
                {
                    errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},[子技能Id]最少一个参数";
                    return false;
                }

                // Every argument must be an existing after-skill id; the first missing one is
                // reported with its 1-based position.
                for (int i = 0; i < arg.Count; i++)
                {
                    int id = arg[i];
                    if (!HasAfterSkill(id))
                    {
                        errorLog = $"子技能{skillAfteratk.Id}效果参数不对，效果类型={skillAfteratk.Type},第{i + 1}个参数{id}对应的子技能未配置";
                        return false;
                    }
                }
                break;
        }

        return true;
    }

    private static bool HasBuff(int buffId)
    {
        return FightBase.GC.SkillBuff.GetOrDefault(buffId) != null;
    }

    private static bool HasAfterSkill(int afterSkillId)
    {
        return FightBase.GC.SkillAfteratk.GetOrDefault(afterSkillId) != null;
    }

    /// <summary>
    /// Effect types that act on another child effect's result. Static initializers run before any
    /// static method is used, so both lists are ready even though they are declared after the
    /// methods.
    /// </summary>
    private static List<SkillEffectType> appendEffectTypes = new List<SkillEffectType>()
    {
        SkillEffectType.最大回复干预,
        SkillEffectType.没有血量数值伤害效果,
        SkillEffectType.没有血量的治疗,
        SkillEffectType.消耗HP追加伤害,
        SkillEffectType.最小回复干预,
        SkillEffectType.没有血量百分比伤害效果,
        SkillEffectType.没有血量的伤害,
        SkillEffectType.引爆可引爆的BUFF,
        SkillEffectType.杀死目标获取BUFF,
        SkillEffectType.取消血量回复效果,
    };

    /// <summary>
    /// Parent types that append-type follow-ups, other than 杀死目标获取BUFF, are allowed to follow.
    /// </summary>
    private static List<SkillEffectType> dmgEffectTypes = new List<SkillEffectType>()
    {
        SkillEffectType.PUSH,
        SkillEffectType.BUFF攻击转嫁,
        SkillEffectType.伤害类型转换,
        SkillEffectType.AddSpecialBuff,
    };

    public static void AllBuffCheck()
    {
        // Clears the same list instance that AllSkillCheck returns.
        ErrorSkills.Clear();
        var allBuffs = FightBase.GC.SkillBuff.DataList;
        foreach (var buff in allBuffs)
        {
            BuffCheck(buff);
        }
    }

    public static void BuffCheck(SkillBuffData buff)
    {
    }

    public static void PassiveCheck(SkillPassiveData passive)
    {
    }
}
