namespace MMO.Common.Operations
{
    /// <summary>
    /// Operation codes of the reception server (Cl2Rc_*, and Cl2Sv_BuyGolds and GameRequest, which
    /// it also answers) and of the battle server (Cl2Sv_*). Values go over the wire, so new ones are
    /// added at the end.
    /// </summary>
    public enum EOperationCode : byte
    {
        Login = 1,
        Cl2Rc_GetTopInfo = 2,
        Cl2Rc_BuyVip = 3,
        Cl2Rc_ConsumeWeapon = 4,
        Cl2Rc_DeveloperHack = 5,
        Cl2Rc_GetBundles = 6,
        Cl2Rc_GetGameServersList = 7,
        Cl2Rc_GetNextRewardInfo = 8,
        Cl2Rc_GetReward = 9,
        Cl2Rc_GetSpecialOffers = 10,
        Cl2Rc_GroupAction = 11,
        Cl2Rc_ServerQuestionResult = 12,
        Cl2Rc_TryAddFriend = 13,
        Cl2Rc_TryBuyBundle = 14,
        Cl2Rc_TryBuyWeapon = 15,
        Cl2Rc_TryChangeEquipSlot = 16,
        Cl2Rc_TryEndUpgrade = 17,
        Cl2Rc_TryExecAccountEvent = 18,
        Cl2Rc_TryReleaseBox = 19,
        Cl2Rc_TrySaveLoadAcc = 20,
        Cl2Rc_TryStartUpgrade = 21,
        Cl2Rc_UpdateGameServersInfo = 22,
        Cl2Sv_BuyGolds = 23,
        GameRequest = 24,
        Cl2Rc_BoxSlots = 25,

        Cl2Sv_AiRequest = 100,
        Cl2Sv_ChangeActiveWeapon = 101,
        Cl2Sv_ChangeWeaponState = 102,
        Cl2Sv_DropWeapon = 103,
        Cl2Sv_SendEmojiMessage = 104,
        Cl2Sv_TryChangeVehicle = 105,
        Cl2Sv_TrySpawn = 106,
    }

    /// <summary>
    /// Parameter keys of an operation message: the request or response as JSON, and the id that
    /// pairs a response with its request.
    /// </summary>
    public static class EParameterCode
    {
        public const byte Data = 0;
        public const byte RequestId = 1;
    }
}
