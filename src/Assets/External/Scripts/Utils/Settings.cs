using System;
using UnityEngine;

public class Settings {
	public const int FLAG_SOUND					= 1 << 0;	// Flags the sound as ON
    public const int FLAG_MUSIC					= 1 << 1;	// Flags the music as ON
    public const int FLAG_SUPPORT_NEW			= 1 << 2;	// Flags this user as interested in support communications
	public const int FLAG_APP_RATED				= 1 << 3;	// Keeps track of whether the user has seen the app rate prompt or not
    public const int FLAG_CLIENT_CACHE_RESET	= 1 << 4;	// Is the client cache supposed to be reset
    public const int FLAG_STARTER_PACK_BOUGHT	= 1 << 5;
    public const int FLAG_PAYING_PLAYER			= 1 << 6;
    public const int FLAG_SVR_ONLY_BROADCAST_MSG_SENT = 1 << 7;

    public const uint HATCHING_ANIMATION_SECONDS = 8;            
    public const uint FIRST_TIME_INCUBATION_SECONDS = 10;
    public const uint INCUBATION_DISCREPENCY_ALLOWED = 10;
    public const uint MIN_ADULT_LEVEL = 4;

    public const uint MAX_ATTRIBUTE = 10;
    public const uint MAX_LEVEL = 30;

    public const float ENERGY_USED_PER_SECOND = 0f;
    public const float ENERGY_RESTORED_PER_SECOND = 0f;
    public const float STING_DAMAGE_PER_SECOND = 10;

    public const uint MAX_EAT = 6;

    public const uint MAX_EGG_SLOTS = 8;
    public const uint MAX_GIFT_INBOX_SLOTS = 8;
    public const uint MAX_FRIENDS = 20;

	public const string GAME_NAME = "ZEN KOI";

}
