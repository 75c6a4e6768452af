/*
 * Keeps the passives attached to one role, keyed by passive id. Attach reads a passive id, round
 * count and CD from an after-skill's arguments. A passive that is already attached only has its
 * Round reset. A new one is created from the config's Type, filled in, stored, and then
 * initialized and activated.
 */
using System;
using System.Collections.Generic;
using cfg.Game;

namespace HotUpdateScripts;

public class PassiveStore
{
    public FightRole OwnerRole;

    public Dictionary<int, FightPassive> Passives = new Dictionary<int, FightPassive>();
    private List<int> temp = new List<int>();

    public bool TryGetPassive(int pPassId, out FightPassive value)
    {
        return Passives.TryGetValue(pPassId, out value);
    }

    public void Attach(FightAfterSkill pSkill)
    {
        var args = pSkill.SkillArgs;
        int passiveSkillId = args[0]; //被动id
        int round = args[1]; //回合
        int cd = args[2]; //cd
        SkillPassiveData conf = OwnerRole.FightBase.GetSkillConfig(passiveSkillId, 1) as SkillPassiveData;
        FightPassive passive;
        // Reattaching keeps the existing CD, OverlapNum and source role; only Round is replaced.
        if (TryGetPassive(passiveSkillId, out passive))
        {
            passive.Round = round;
        }
        else
        {
            var passiveCls = CreatePassive(conf.Type);
            passiveCls.Round = round;
            passiveCls.CD = cd;
            passiveCls.PassiveConf = conf;
            passiveCls.OverlapNum = 1;
            passiveCls.AfterSkillId = pSkill.AfterSkillConf.Id;
            passiveCls.FromRole = pSkill.OwnerRole;
            passiveCls.OwnerRole = OwnerRole;
            // Storing happens before Init and Activate(0f), so the passive is already in Passives
            // while those calls run.
            Passives.Add(conf.Id, passiveCls);
            passiveCls.Init();
            passiveCls.Activate(0f);
        }
    }

    /// <summary>
    /// Maps the config's Type string to a passive class; an unrecognized string returns null.
    /// </summary>
    private FightPassive CreatePassive(string pType)
    {
        switch (pType)
        {
            case "CallSkillPas":
                return new FightCallSkillPas();
            case "BeatBack":
                return new FightBeatBackPas();
            case "InsertSkill":
                return new FightInsertSkillPas();
            case "ReplaceSkill":
                return new FightReplaceSkillPas();
            case "DetonateBuff":
                return new FightDetonateBuffPas();
            case "RepeatSkill":
                return new FightRepeatSkillPas();
            default:
                return null;
        }
    }


    public void ForEach(Action<FightPassive> action)
    {
        // Loops over a copy of the keys, so the dictionary may gain or lose entries during the
        // loop without breaking enumeration; each passive is looked up only when its key is
        // reached.
        temp.Clear();
        temp.AddRange(Passives.Keys);
        foreach (var kv in temp)
        {
            action.Invoke(Passives[kv]);
        }
    }

    public void RemovePassive(int id)
    {
        Passives.Remove(id);
    }

    public void Clear()
    {
        Passives.Clear();
    }
}
