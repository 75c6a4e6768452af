/*
 * Applies a thousandths bonus to each of several properties, one EffectArgu entry per property,
 * and reverses all of them in Restore.
 */
using System;
using cfg;
using cfg.Game;
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 增加某些属性,百分比
    /// 参数--Buff效果类型+[属性类型]+[千分比]
    /// </summary>
    class FightMultiProPercentBuff : FightBuff
    {

        Dictionary<int, PropertyArgu> dicPros = new Dictionary<int, PropertyArgu>();
        public FightMultiProPercentBuff(List<PropertyArgu> listProTypes)
        {
            foreach (var item in listProTypes)
            {
                // Dictionary.Add throws on a duplicate ProType, so each property may appear only
                // once.
                dicPros.Add(item.ProType, item);
            }
        }



        public override void OnActivate(float param)
        {
            List<int> EffArgus = BuffConf.EffectArgu;
            // Needs at least one argument and at least one per property; otherwise nothing is
            // applied.
            if (EffArgus.Count < 1 || EffArgus.Count < dicPros.Count)
            {
                FightDebug.Error(String.Format("buff效果参数配置错误 ID={0},至需要{1}参数[千分比]", BuffConf.Id, dicPros.Count));
                return;
            }

            int num = 0;
            foreach (var kv in dicPros)
            {
                PropertyArgu arg = kv.Value;
                // Arguments are taken in the dictionary's enumeration order; a value of 100 with 2
                // stacks gives 0.2.
                int value = EffArgus[num++];
                float scale = value / 1000f;
                arg.buffValue = scale * EffectNum;
                FightProperty.TrySetValue(OwnerRole, arg.ProType, arg.buffValue, !arg.QuaType);
            }


        }
        protected override void Restore()
        {
            foreach (var kv in dicPros)
            {
                PropertyArgu arg = kv.Value;
                FightProperty.TrySetValue(OwnerRole, arg.ProType, arg.buffValue, arg.QuaType);
            }
        }
        /// <summary>
        /// True when any configured property is HP or MaxHP, which makes the removal path send a
        /// health sync.
        /// </summary>
        public override bool NeedHpSync()
        {
            foreach (var kv in dicPros)
            {
                int type = kv.Value.ProType;
                if (type == (int)PropertyType.HP || type == (int)PropertyType.MaxHP)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
