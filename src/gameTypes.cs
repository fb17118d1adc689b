// 游戏中用到的类型

// 士兵类型, 数值即 heroArmyConfigs 和 heroPrefabs 的下标
public enum HERO_TYPE
{
    SPEAR,
    BOW,
    CROSSBOW
}

// 动物类型, 数值即 monsterPrefabs 的下标
public enum ENEMY_TYPE
{
    BOAR,
    BOAR_2,
    TIGER,
    TIGER_2,
    WOLF,
    WOLF2
}

public enum ANIMALL_TYPE
{
}

public enum LEVEL_TYPE
{
}

public enum SCENE_TYPE
{
}
