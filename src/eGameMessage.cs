/// <summary>
/// Message ids of the main and battle servers. 177 is the ping both ways (the server echoes the
/// body), 180 the battle-server list and 1540 voice; those two are used as plain numbers.
/// Play-animation and delete-buff travel inside a SEND_TO_ALL_PLAYER(_BUT_ME) envelope under their
/// CMSG_ id and the server hands them on under that same id, so each CMSG_/SMSG_ pair of them
/// shares one value.
/// </summary>
public enum eGameMessage
{
    // Client to battle server.
    CMSG_MATCH_ROOM = 101,
    CMSG_LEAVE_ROOM = 102,
    CMSG_PLAYER_CHOOSE_ROLE = 103,
    CMSG_ROLE_INFO = 104,
    CMSG_PLAYER_HURT = 105,
    CMSG_ADD_BUFF = 106,
    CMSG_DEL_BUFF = 107,
    CMSG_PLAY_ANIMATION = 108,
    CMSG_SEND_TO_ALL_PLAYER = 109,
    CMSG_SEND_TO_ALL_PLAYER_BUT_ME = 110,
    CMSG_CHANGE_SIGHT = 111,
    CMSG_PING = 177,

    // Client to main server.
    CMSG_ROUND_ENTER_RANK_WORLD = 120,
    CMSG_EDIT_NAME = 121,
    CMSG_BARRAGE_MSG = 122,
    CMSG_FEEDBACK = 123,
    CMSG_GM = 124,

    // Battle server to client.
    SMSG_DEL_BUFF = CMSG_DEL_BUFF,
    SMSG_PLAY_ANIMATION = CMSG_PLAY_ANIMATION,
    SMSG_MATCH_ROOM_OK = 130,
    SMSG_MATCH_ROOM_COMPLETE = 131,
    SMSG_PLAYER_CHOOSE_ROLE = 132,
    SMSG_ROLE_INFO = 133,
    SMSG_PLAYER_HURT = 134,
    SMSG_ADD_BUFF = 135,
    SMSG_PLAYER_LEAVE = 136,
    SMSG_MONSTER_ENTER_VIEW = 137,
    SMSG_MONSTER_LEAVE_VIEW = 138,
    SMSG_MONSTER_LOCATION = 139,
    SMSG_MONSTER_ATTACK = 140,
    SMSG_MONSTER_HP = 141,
    SMSG_ROUND_TIME = 142,
    SMSG_ROUND_ENTER_RANK = 143,
    SMSG_ROUND_ENTER_SELF_RANK = 144,
    SMSG_RANDOM_OBJECT_POINT = 145,
    SMSG_CHANGE_MAP_SCALE = 146,
    SMSG_CHANGE_MAP_TIPS = 147,
    SMSG_REST_PLAYER_INFO = 148,
    SMSG_START_GAME = 149,
    SMSG_CHANGE_SIGHT = 150,
    SMSG_GAME_OVER = 151,
    SMSG_INVITE = 152,

    // Main server to client.
    SMSG_ROUND_ENTER_WORLD_RANK = 160,
    SMSG_GAME_OVER_WORLD_RANK = 161,
    SMSG_EDIT_NAME = 162,
    SMSG_MASS_NUMBER = 163,
}
