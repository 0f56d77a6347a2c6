/*
 * Defines card data and a static catalogue of cards keyed by integer id. The catalogue is built
 * once by the static initializer from hand-written constructor calls. GetCardData hands out the
 * stored instance for an id, while GetDummyData builds a fresh placeholder card on each call. A
 * card combines descriptive text, a stamina cost, one value of each stat struct, a CardType, an
 * animation bundle path and the Type of its action class. Properties have private setters, so
 * after construction only code inside this class can change a card.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CardModel
{
    /// <summary>
    /// Copies each argument into the matching property without checking it. The parameter order
    /// puts MovementStats before AttackStats, while the assignments list them the other way round.
    /// Callers must follow the parameter order, as every catalogue entry does: card 1 passes
    /// MovementStats(1, 2) and then AttackStats(1, 3, 1).
    /// </summary>
    public CardModel(string id, int classLevel, string className, string flavorText, bool isLegendary, bool isMinted, string name, string specialDescription, int staminaCost, MovementStats ms, AttackStats ats, SpecialStats sps, HealthStats hs, AuraStats aus, EntryStats ents, EncoreStats encs, CardType cardType, string animationAssetBundle, System.Type cardAction)
    {
        this.Id = id;
        this.ClassLevel = classLevel;
        this.ClassName = className;
        this.FlavorText = flavorText;
        this.IsLegendary = isLegendary;
        this.IsMinted = isMinted;
        this.Name = name;
        this.SpecialDescription = specialDescription;
        this.StaminaCost = staminaCost;
        this.AttackStats = ats;
        this.MovementStats = ms;
        this.SpecialStats = sps;
        this.HealthStats = hs;
        this.AuraStats = aus;
        this.EntryStats = ents;
        this.EncoreStats = encs;
        this.Type = cardType;
        this.AnimationAssetBundle = animationAssetBundle;
        this.CardAction = cardAction;
    }
    /// <summary>
    /// Catalogue keyed by integer id, and each entry's string Id repeats its key, so key 501 holds
    /// Id "501". Keys 1 to 15 are Unit cards in five classes of three tiers, with ClassLevel 1, 2
    /// and 3 and a stamina cost equal to that level. Key 501 is the one legendary Unit. Keys from
    /// 10000 are Action cards with ClassLevel 0 and every stat struct zeroed. Animation paths are
    /// combined with Application.streamingAssetsPath while this initializer runs, so afterwards
    /// they are fixed strings. A duplicate key would make Add throw during type initialization.
    /// </summary>
    private static readonly Dictionary<int, CardModel> CardData = new Dictionary<int, CardModel>
    {
        //Martial Artist 
        {1, new CardModel("1", 1, "Martial Artist", "Basic Martial Artist 1", false, false, "B. Martial", "", 1, new MovementStats(1, 2), new AttackStats(1, 3, 1), new SpecialStats(0), new HealthStats(1, 4), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, "", typeof(Card_MartialArtistBasic))},
        {2, new CardModel("2", 2, "Martial Artist", "Basic Martial Artist 2", false, false, "A. Martial", "", 2, new MovementStats(1, 2), new AttackStats(1, 4, 1), new SpecialStats(0), new HealthStats(1, 5), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/martialartist"), typeof(Card_MartialArtistAdvanced))},
        {3, new CardModel("3", 3, "Martial Artist", "Martial Artist Class 3", false, false, "E. Martial", "", 3, new MovementStats(1, 2), new AttackStats(1, 5, 1), new SpecialStats(0), new HealthStats(1, 6), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/martialartist"), typeof(Card_MartialArtistExpert))},

        //Musician 
        {4, new CardModel("4", 1, "Musician", "Musician Level 1", false, false, "B. Musician", "", 1, new MovementStats(1, 1), new AttackStats(2, 1, 3), new SpecialStats(0), new HealthStats(1, 2), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/musician"), typeof(Card_MusicianBasic))},
        {5, new CardModel("5", 2, "Musician", "Musician Level 2", false, false, "A. Musician", "", 2, new MovementStats(1, 1), new AttackStats(2, 2, 4), new SpecialStats(0), new HealthStats(1, 2), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/musician"), typeof(Card_MusicianAdvanced))},
        {6, new CardModel("6", 3, "Musician", "Musician Level 3", false, false, "E. Musician", "", 3, new MovementStats(1, 1), new AttackStats(2, 3, 4), new SpecialStats(0), new HealthStats(1, 3), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/musician"), typeof(Card_MusicianExpert))},

        //Dancer 
        {7, new CardModel("7", 1, "Dancer", "Dancer Level 1", false, false, "B. Dancer", "", 1, new MovementStats(1, 2), new AttackStats(1, 2, 2), new SpecialStats(1), new HealthStats(1, 2), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/dancer"), typeof(Card_DancerBasic))},
        {8, new CardModel("8", 2, "Dancer", "Dancer Level 2", false, false, "Adv Dancer", "", 2, new MovementStats(1, 3), new AttackStats(1, 3, 2), new SpecialStats(2), new HealthStats(1, 3), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/dancer"), typeof(Card_DancerAdvanced))},
        {9, new CardModel("9", 3, "Dancer", "Dancer Level 3", false, false, "Expert Dancer", "", 3, new MovementStats(1, 4), new AttackStats(1, 4, 2), new SpecialStats(3), new HealthStats(1, 4), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/dancer"), typeof(Card_DancerExpert))},
        
        //Magician
        {10, new CardModel("10", 1, "Magician", "Magician Level 1", false, false, "Bsc Magician", "", 1, new MovementStats(1, 3), new AttackStats(1, 1, 2), new SpecialStats(4), new HealthStats(1, 3), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/magician"), typeof(Card_MagicianBasic))},
        {11, new CardModel("11", 2, "Magician", "Magician Level 2", false, false, "Adv Magician", "", 2, new MovementStats(1, 4), new AttackStats(1, 2, 2), new SpecialStats(4), new HealthStats(1, 4), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/magician"), typeof(Card_MagicianAdvanced))},
        {12, new CardModel("12", 3, "Magician", "Magician Level 3", false, false, "Exp Magician", "", 3, new MovementStats(1, 5), new AttackStats(1, 2, 3), new SpecialStats(5), new HealthStats(1, 4), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/magician"), typeof(Card_MagicianExpert))},

        //Paparazzi
        {13, new CardModel("13", 1, "Paparazzi", "Paparazzi Level 1", false, false, "Basic Paparazzi", "<b>Entry</b> Reduce an a enemy unit's damage by 1",1, new MovementStats(1, 1), new AttackStats(1, 1, 1), new SpecialStats(0), new HealthStats(1, 1), new AuraStats(0), new EntryStats(1), new EncoreStats(0), CardType.Unit, "", typeof(Card_PaparazziBasic))},
        {14, new CardModel("14", 2, "Paparazzi", "Paparazzi Level 2", false, false, "Advanced Paparazzi", "<b>Entry</b> Reduce an a enemy unit's damage by 2", 2, new MovementStats(1, 1), new AttackStats(1, 1, 1), new SpecialStats(0), new HealthStats(1, 1), new AuraStats(0), new EntryStats(1), new EncoreStats(0), CardType.Unit, "", typeof(Card_PaparazziAdvanced))},
        {15, new CardModel("15", 3, "Paparazzi", "Paparazzi Level 3", false, false, "Expert Paparazzi", "<b>Entry</b> Reduce an a enemy unit's damage by 3",3, new MovementStats(1, 1), new AttackStats(1, 1, 1), new SpecialStats(0), new HealthStats(1, 1), new AuraStats(0), new EntryStats(1), new EncoreStats(0), CardType.Unit, "", typeof(Card_PaparazziExpert))},
        
        {501, new CardModel("501", 3, "Drone Pilot", "Drone Pilot Legendary", true, false, "Drone Pilot", "<b>Legendary</b> Drone Pilot is a Legendary.",3, new MovementStats(0, 0), new AttackStats(1, 3, 10), new SpecialStats(0), new HealthStats(1, 4), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, "", typeof(Card_DronePilot))},

        {10000, new CardModel("10000", 0, "Action", "Spotlight_Description", false, false, "Spotlight", "Drops a spotlight on an enemy, dealing 2 damage",1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_Spotlight))},

        {10001, new CardModel("10001", 0, "Action", "Coffee_Description", false, false, "Coffee", "Restores 3 health to all allied units",3, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_Coffee))},

        {10002, new CardModel("10002", 0, "Action", "DimSum_Description", false, false, "Dim Sum", "Restores 3 health to a unit", 1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_DimSum))},

        {10003, new CardModel("10003", 0, "Action", "AdBreak_Description", false, false, "Ad Break", "Prevents a player from attacking on their next turn", 1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_AdBreak))},

        {10004, new CardModel("10004", 0, "Action", "Durian_Description", false, false, "Durian", "Restores 5 health to a unit", 1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_Durian))},

        {10005, new CardModel("10005", 0, "Action", "SleightOfHand_Description", false, false, "Sleight of Hand", "Draw 2 cards",1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_SleightOfHand))},

        {10006, new CardModel("10006", 0, "Action", "AlarmClock_Description", false, false, "Alarm Clock", "Awakens a unit from its summoning sickness immediately",1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_AlarmClock))},

        {10007, new CardModel("10007", 0, "Action", "CurryRice_Description", false, false, "Curry Rice", "Gain 1 Stamina this turn only",0, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_CurryRice))},

        {10008, new CardModel("10008", 0, "Action", "NoNoNo_Description", false, false, "No No No", "Select an enemy Welbevex Leader. The first time they play a card on their next turn, cancel it", 2, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_NoNoNo))},

        {10009, new CardModel("10009", 0, "Action", "EyeShot_Description", false, false, "Eye Shot", "Reduce the Stamina of an Enemy Welbevex Leader by 2",1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_EyeShot))},

        {10010, new CardModel("10010", 0, "Action", "JopiJab_Description", false, false, "Kopi Jab", "Increase the attack damage of an allied Welbevex by 1",1, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_KopiJab))},

        {10011, new CardModel("10011", 0, "Action", "CPR_Description", false, false, "CPR", "Select an Welbevex, the next time they die, spawn a copy of it",2, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_CPR))},

        {10012, new CardModel("10012", 0, "Action", "SWAP_Description", false, false, "SWAP", "Select 2 Ollies, swap their positions",2, new MovementStats(0, 0), new AttackStats(0, 0, 0), new SpecialStats(0), new HealthStats(0, 0), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Action, "", typeof(Card_SWAP))},

    };
    
    /// <summary>
    /// Builds a new Unit card on every call, so callers never share it with the catalogue. It has
    /// the same Id "1" as catalogue card 1, but it is not stored in CardData, and it uses
    /// Card_Blank as its action type.
    /// </summary>
    public static CardModel GetDummyData()
    {
        return new CardModel("1", 2, "Dummy", "Lorem ipsum dolor sit amet", true, false, "Dummy Card", "Their Special Ability", 1, new MovementStats(1,2), new AttackStats(1, 10, 3), new SpecialStats(0), new HealthStats(1, 5), new AuraStats(0), new EntryStats(0), new EncoreStats(0), CardType.Unit, Path.Combine(Application.streamingAssetsPath, "AssetBundles/animations/martialartist"), typeof(Card_Blank));
    }
    
    /// <summary>
    /// Returns the shared catalogue instance for id i, so repeated calls with the same id give the
    /// same object. An unknown id, such as 16 or 10013, logs an error through Debug.LogError and
    /// returns null. Callers must therefore check for null before reading any property.
    /// </summary>
    public static CardModel GetCardData(int i)
    {
        if (!CardData.ContainsKey(i))
        {
            Debug.LogError("Card Doesn't Exist in the card database. Card with ID " + i + " not present");
            return null;
        }
        return CardData[i];
    }
     /// <summary>
     /// Text form of the catalogue key; for every catalogue entry it equals the dictionary key
     /// written as a string.
     /// </summary>
     public string Id { get; private set; }
     /// <summary>
     /// Tier within a class: 1 to 3 for the class Unit cards, with card 501 also using 3, and 0 for
     /// every Action card.
     /// </summary>
     public int ClassLevel { get; private set; }
     /// <summary>
     /// Groups the tiers of one class, such as "Dancer"; all Action cards share the value "Action".
     /// </summary>
     public string ClassName { get; private set; }
     /// <summary>
     /// For Action cards this holds strings ending in _Description, while Unit entries hold short
     /// text such as "Dancer Level 1".
     /// </summary>
     public string FlavorText { get; private set; }
     /// <summary>
     /// True only for card 501 in the catalogue, and for the dummy card.
     /// </summary>
     public bool IsLegendary { get; private set; }
     /// <summary>
     /// False for every catalogue entry and for the dummy card.
     /// </summary>
     public bool IsMinted { get; private set; }
     /// <summary>
     /// Display name that, unlike ClassName, differs per tier, for example "B. Dancer", "Adv
     /// Dancer" and "Expert Dancer".
     /// </summary>
     public string Name { get; private set; }
     /// <summary>
     /// May contain Unity rich-text tags such as &lt;b&gt;Entry&lt;/b&gt;; it is empty for
     /// catalogue cards 1 to 12.
     /// </summary>
     public string SpecialDescription { get; private set; }
     public int SpecialStaminaCost { get; private set; }
     /// <summary>
     /// Stamina needed to play the card; catalogue values run from 0 (Curry Rice, key 10007) up to
     /// 3.
     /// </summary>
     public int StaminaCost { get; private set; }
     /// <summary>
     /// The stat properties hold structs, so reading one returns a copy, and changing that copy
     /// leaves the card untouched.
     /// </summary>
     public MovementStats MovementStats { get; private set; }
     public AttackStats AttackStats { get; private set; }
     public SpecialStats SpecialStats { get; private set; }
     public HealthStats HealthStats { get; private set; }
     public AuraStats AuraStats { get; private set; }
     public EntryStats EntryStats { get; private set; }
     public EncoreStats EncoreStats { get; private set; }
     /// <summary>
     /// Unit for every catalogue key below 10000 and Action for every key from 10000 upward.
     /// </summary>
     public CardType Type { get; private set; }
     /// <summary>
     /// Either an empty string or a full path under Application.streamingAssetsPath; the Martial
     /// Artist entries other than card 1, and every Musician, Dancer and Magician entry, point at
     /// their class folder.
     /// </summary>
     public string AnimationAssetBundle { get; private set; }
     public RuntimeAnimatorController Animator { get; private set; }
     public AnimationClip IdleAnimation { get; private set; }
     public AnimationClip MoveAnimation { get; private set; }
     public AnimationClip AttackAnimation { get; private set; }
     /// <summary>
     /// Holds a Type, not an instance, of the class that carries the card's behaviour; each
     /// catalogue entry names a different Card_ type.
     /// </summary>
     public System.Type CardAction { get; private set; }
}
