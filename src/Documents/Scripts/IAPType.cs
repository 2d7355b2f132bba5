/// <summary>
/// In-app purchase products: four loot box tiers, ad removal, plane unlocks and a combo; COUNT
/// comes after the last.
/// </summary>
public enum IAPType
{
    LootBoxTier1,
    LootBoxTier2,
    LootBoxTier3,
    LootBoxTier4,
    RemoveAds,
    BristolUnlock,
    PupUnlock,
    NieuportUnlock,
    TriplaneUnlock,
    AlbatrosIUnlock,
    AlbatrosIIUnlock,
    AlbatrosIIIUnlock,
    HalberstadtUnlock,
    Combo,
    COUNT
}
