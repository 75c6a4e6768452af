/*
 * Declares two contracts that both take a TransferBase and a BattleInfo in Init: fight logic that
 * starts and checks commands, and a scene that shows and records them.
 */
using System;

namespace HotUpdateScripts
{
    public interface IFightLogic
    {
        void Init(TransferBase fight, BattleInfo info);
        void Start();
        void InitiativeFail(int side);
        void OnViewInputCmd(BattleCmd cmd);
        void CheckInputCmd(BattleCmd cmd, Action<bool> cb);
    }

    public interface IFightScene
    {
        void Init(TransferBase fight, BattleInfo info);
        void ShowScene();
        void OnCmdRecord(BattleCmd cmd);
    }
}
