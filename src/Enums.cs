/*
 * Plain data types and enums shared across the game, with no behaviour of their own. Structs
 * marked Serializable can be edited in the Unity inspector and saved with scenes and prefabs.
 * Several act as lookup entries pairing a key with an asset: Sounds ties a SoundType to a clip,
 * PanelMusic a MenuState to a clip, ToolIcon a ToolType to an Image, and ShopItemSprites a name to
 * a sprite. The enums supply the keys those entries use.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct WeaponItem
{
    public int state;
    public int cages;
}

[System.Serializable]
public struct PlayerWeaponData
{
    public int itemID;
    public GameObject WeaponPrefab;
    public Transform ArmPoint;
    public int WeaponID;
    public float UppedBodyID;
    public Transform BulletSpawnPoint;
}

[System.Serializable]
public struct WeaponAmmo
{
    public string Name;
    public WeaponType Type;
    public int Price;
}

/// <summary>
/// Members take values from zero in declaration order, and Unity stores enum fields as those
/// integers, so inserting or reordering members changes the meaning of fields that are already
/// saved.
/// </summary>
public enum WeaponType {
    COLDSTEEL,
    FIREARMS
}

[System.Serializable]
public struct SkinItem
{
    public int state;
}

[System.Serializable]
public struct SkinShopItem
{
    public string name;
    public int price;
}

[System.Serializable]
public struct ShopItemSprites
{
    public string Name;
    public Sprite sprite;
}

/// <summary>
/// Sounds entries pick a clip by this type; counted from zero, KNIFE_HIT is 22, and new members
/// belong at the end so stored entries keep their meaning.
/// </summary>
public enum SoundType
{
    MONEY,
    LITTLE_HEALTH,
    LITTLE_ENDURANCE,
    WARCRY,
    CHEST,
    DEATH,
    LOSE,
    WIN,
    HITTING,
    BOT_DEATH,
    BOT_HIT,
    PISTOL_SHOT,
    PMG_SHOT,
    SHOTGUN_SHOT,
    RIFLE_SHOT,
    SNIPER_SHOT,
    EXPLOSION,
    FIRST_AID_KIT,
    PLAYER_HIT,
    ZOMBIE_DEATH,
    ZOMBIE_HIT,
    ZOMBIE_ATTACK,
    KNIFE_HIT
}

public enum ShopType {
    CHARACTERISTICS,
    WEAPON,
    HELPFUL,
    HEALTH_POTIONS,
    SKINS,
    HEROES
}

[System.Serializable]
public struct ToolIcon
{
    public ToolType type;
    public Image image;
}

public enum ToolType {
    AXE,
    PIPE,
    WRENCH
}

public enum ObjectType {
    BAG,
    NOTEBOOK,
    FOOD,
    ENERGY_DRINK
}

public enum MissionType {
    KILL_ZOMBIE,
    KILL_STALKER,
    DOWNLOAD_DATA,
    FIND_FOOD,
    FIND_BAG
}

[System.Serializable]
public struct MissionInfo
{
    public string Name;
    public int currentDistrict;
    public int targetsNumber;
    public MissionType missionType;
}

[System.Serializable]
public struct MissionValues
{
    public MissionType type;
    public int maxValue;
    public Sprite icon;
    public string desc;
}

/// <summary>
/// Groups one district's scene transforms by purpose, with one array for each kind of point.
/// </summary>
[System.Serializable]
public struct MissionDistrict
{
    public string Name;
    public Transform[] PlayerSpawnPoints;
    public Transform[] ZombiePoints;
    public Transform[] FoodPoints;
    public Transform[] StalkerPoints;
    public Transform[] ToolPoints;
    public Transform[] PackagePoints;
}

[System.Serializable]
public struct TutorialStep
{
    public GameObject targetObject;
    public GameObject tutorialObject;
}

[System.Serializable]
public struct MissionsList
{
    public MissionType[] type;
}

public enum MenuState 
{
    FirstScreen,
    Shop,
    Settings,
    Game,
    Pause,
    WinLose,
    AddAmmo
}

public enum MobType
{
    STALKER,
    ZOMBIE,
    ANOTHER
}

public enum MobWeaponType
{
    PISTOL,
    RIFLE,
    SHOTGUN
}

/// <summary>
/// Where a shop tab is offered: the first member, as in ControlsOption, means both.
/// </summary>
public enum ShopPanelMode
{
    Both,
    OnlyGame,
    OnlyMenu
}

[System.Serializable]
public struct MeshMaterial
{
    public Renderer renderer;
    public Material material;
}

/// <summary>
/// One skin: the renderers it shows and the material each of them takes.
/// </summary>
[System.Serializable]
public struct Meshes
{
    public MeshMaterial[] meshesArray;
}

[System.Serializable]
public struct Sounds
{
    public SoundType type;
    public AudioClip clip;
}

[System.Serializable]
public struct PanelMusic
{
    /// <summary>
    /// The MenuState key lets music be looked up by the menu state it belongs to.
    /// </summary>
    public MenuState state;
    public AudioClip clip;
}
