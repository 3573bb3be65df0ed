/*
 * Declares what a payment SDK wrapper provides: init, login, exit, payment and role data
 * reporting. Pay needs only amount, role id and custom info; the rest fall back to defaults.
 */
using UnityEngine;

/// <summary>
/// 支付接口声明
/// </summary>
interface IPaySdk
{
    void Init();
    void Login();
    void Exit();
    void Pay(float amount, string roleId, string customInfo, string notifyUrl = "", string roleName = "tester", string grade = "100", int serverId = 0, string transactionNumCP = "");

    string GetChanelName();
    string GetGameId();
    string GetApkKey();
    void exitSDK();
    void submitExtendData(string roleId = "", string roleLevel = "", string roleName = "", int zoneId = 0, string zoneName = "", int roleCTime = 0, int roleMLevelTIme = 0);
}
