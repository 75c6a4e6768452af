/*
 * Detonates buffs on the passive's trigger target: up to a configured number of matching buffs
 * have their logic run and are then ended.
 */
using cfg.Game;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 立刻移除指定buff,并执行buff逻辑
    /// </summary>
    class FightDetonateBuffPas : FightPassive
    {
        public override void OnEvent(ISkill skill)
        {
            FightDebug.Log("引爆目标身上buff");
            if (TriggerPassiveTarget == null)
                return;
            // Values above 1000 are treated as a buff id and values up to 1000 as a BuffType; a
            // zero id or a zero count skips the passive.
            var buffId = PassiveConf.Callback[0]; //1001 or buffType
            var num = PassiveConf.Callback[1];
            if(buffId == 0 || num == 0)
                return;

            //buffid，BuffType
            var buffList = buffId > 1000 ? TriggerPassiveTarget.Data.BuffStore.GetBuffList(buffId) ?? new List<FightBuff>() : TriggerPassiveTarget.Data.BuffStore.GetBuffListByTypes(new List<BuffType>{(BuffType)buffId});
            // With a count of 2 and five matching buffs, only the first two in list order are
            // detonated.
            for (int i = 0; i < num && i < buffList.Count; i++)
            {
                var buff = buffList[i];
                buff.ExecuteLogic(skill);
                buff.End(skill);
            }
        }
    }
}
