/*
 * Turns a share of one of the owner's properties into extra damage and recomputes it when that
 * property changes. AddEventer hooks RoleChange, and a change to ProType on the owner calls
 * Activate again. OnActivate reads the current property value, scales it and writes it to the
 * ExtraDmg attribute, which Restore reverses with the same amount.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 属性提升 额外伤害
    /// </summary>
    class FightProModifyExtraDmgBuff : FightBuff
    {
        int ProType;
        float BuffValue;
        bool BufQuaType;
        public FightProModifyExtraDmgBuff(int proType, bool quaType)
        {
            ProType = proType;
            BufQuaType = quaType;
        }

        protected override void AddEventer()
        {
            Register(FightEventType.RoleChange, OnRoleProChange);
            
        }
        

        void OnRoleProChange(EventChecker checker, ISkill skill)
        {
            // Changes on other roles or to other properties are ignored.
            if (checker.From != null && checker.From.Data.Rid == OwnerRole.Data.Rid)
            {//是否是自己
                if (checker.ProType != ProType) return;//检测是否是指定属性
                Activate(0);
            }
        }

        public override void OnActivate(float param)
        {
            var dataValue = BuffConf.EffectArgu;
            if (dataValue.Count < 1)
            {
                FightDebug.Error($"buff效果参数配置错误 ID={BuffConf.Id},参数[千分比]");
                return;
            }
            // If the property cannot be read, nothing is applied and BuffValue keeps its previous
            // amount.
            if (!FightProperty.TryGetValue(OwnerRole, ProType, out var oldProValue)) {
                return;
            }
            var percentValue = dataValue[0];
            // Example: property 2000 with EffectArgu[0] 100 gives 200, times EffectNum 1 = 200.
            var addProValue = oldProValue * percentValue / 1000f;
            BuffValue = addProValue * EffectNum ;
            FightProperty.TrySetValue(OwnerRole, (int)AttributeType.ExtraDmg, BuffValue, !BufQuaType);
        }

        protected override void Restore()
        {
            // Uses the amount from the last successful OnActivate.
            FightProperty.TrySetValue(OwnerRole, (int)AttributeType.ExtraDmg, BuffValue, BufQuaType);
            BuffValue = 0;
        }
    }
}
