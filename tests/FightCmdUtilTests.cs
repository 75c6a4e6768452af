/*
 * Checks that each command type survives packing into a BattleCmd with GetBattleCmd and reading
 * back with PasreCmd. The cmdtype must equal the class name, the read-back object must have the
 * same runtime type, and its System.Text.Json output must match the original. So equality covers
 * whatever members that serializer writes. The sample set includes nesting: a ComSkillAtk holds a
 * ComSkillAfterAtk, which holds a packed ComRebirth.
 */
using System.Collections.Generic;
using System.Text.Json;
using GameProto;
using HotUpdateScripts;
using Xunit;

namespace HotUpdateScripts.Tests
{
    public class FightCmdUtilTests
    {
        public static IEnumerable<object[]> Commands()
        {
            var atk = new ComSkillAtk { from = 1, target = 11, skillid = 10001, lv = 1, param = 2 };
            // The inner command is packed with GetBattleCmd, so the round trip has to carry a
            // BattleCmd nested inside another.
            atk.comList.Add(new ComSkillAfterAtk { target = new[] { 11, 12 }, comList = { FightCmdUtil.GetBattleCmd(new ComRebirth { to = 2 }) } });
            var start = new ComStartAction { from = 1, curRound = 3, target = 11 };
            start.skillInfo.Add(new ComSkillInfo { skillId = 10002, lv = 1, cd = 2, maxCd = 3, showEffect = true });
            var init = new ComInitFight { curWave = 2, playType = 1, redEntryRid = 1, buleEntryRid = 11 };
            init.roles.Add(TestBattle.Role(1, "H001", 100, 10001));
            yield return new object[] { new ComModifyOperate { to = 1, nv = 42.5f, reset = true } };
            yield return new object[] { new ComStartFight() };
            yield return new object[] { init };
            yield return new object[] { new ComDeleteRole { to = 11 } };
            yield return new object[] { new ComEndFight { fightId = "f", winSide = 2, totalRound = 9, RedDeath = 2, buleDeath = 1 } };
            yield return new object[] { start };
            // This command reuses start's skillInfo list, so the same data goes through two
            // different command types.
            yield return new object[] { new ComSkillCDAction { from = 1, skillInfo = start.skillInfo } };
            yield return new object[] { new ComStopAction { from = 1 } };
            yield return new object[] { new ComWaitInputSkill { side = 2, curRound = 4, auto = true, skillId = 10001, target = 1 } };
            yield return new object[] { atk };
            yield return new object[] { atk.comList[0] };
            yield return new object[] { new ComMondifyBuff { to = 1, gid = 7, buffId = 30001, overlapNum = 2, operate = 3, param = 1.5f } };
            yield return new object[] { new ComRebirth { to = 2 } };
            yield return new object[] { new ComModifyHealth { from = 1, to = 2, num = -12.5f, nhp = 100, mhp = 200, modifyType = 3, hideDmg = true } };
            yield return new object[] { new ComTeachTask { id = 101, count = 2 } };
            yield return new object[] { new ComStory { id = 103, storyId = 9001 } };
            yield return new object[] { new ComGuide { id = 105, guideId = 7001 } };
            yield return new object[] { new ComCreateRoles { side = 1, playType = 1, roles = init.roles } };
            yield return new object[] { new ComPlayEffect { effectName = "fx", side = 1 } };
            yield return new object[] { new ComEffectTips { to = 3, type = EffectTipsType.EffectTipsStun } };
        }

        [Theory]
        [MemberData(nameof(Commands))]
        public void GetBattleCmdThenPasreCmdGivesTheSameFields(object com)
        {
            var cmd = FightCmdUtil.GetBattleCmd(com);

            var back = FightCmdUtil.PasreCmd(cmd);

            Assert.Equal(com.GetType().Name, cmd.cmdtype);
            Assert.IsType(com.GetType(), back);
            Assert.Equal(JsonSerializer.Serialize(com), JsonSerializer.Serialize(back));
        }

        [Fact]
        public void PasreCmdOfAnUnknownTypeIsNull()
        {
            // An unknown cmdtype with an empty payload must give null, not an exception.
            Assert.Null(FightCmdUtil.PasreCmd(new BattleCmd { cmdtype = "ComUnknown", value = new byte[0] }));
        }
    }
}
