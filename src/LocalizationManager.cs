/*
 * Translates UI text ids into Russian or English strings, chosen by the device's system language,
 * and maps game variant ids such as "klondike_3" or "spider_2" onto those text ids. GetGameName
 * and GetGameSubstring both go through the single GetString lookup. GetRules picks between two
 * hard-coded rule tables using the same language test. The tables are fixed static data needing no
 * setup, and an id that is not found yields an empty string or an empty array instead of an error.
 */
using System.Collections.Generic;
using UnityEngine;


public static class LocalizationManager {

    /// <summary>
    /// The store links are exposed as read-only public fields; no method in this class reads them.
    /// </summary>
    public static readonly string iosLink = "http://links.example/ios";
    public static readonly string androidLink = "https://links.example/android";

    /// <summary>
    /// Russian table, used when the system language is Russian, Belarusian or Ukrainian. Its keys
    /// match engStrings key for key, so a new text id must go into both tables, or one language
    /// shows an empty string for it. Placeholders keep the same index meaning in both languages
    /// even where the word order differs, so a caller passes format arguments in one order.
    /// </summary>
    static Dictionary<string, string> ruStrings = new Dictionary<string, string>()
    {
        {"klondike", "Клондайк"},
        {"spider", "Паук"},
        {"freeCell", "Свободная ячейка"},
        {"pyramid", "Пирамида"},
        {"tripeaks", "Три башни"},
        {"games", "Игры"},
        {"stats", "Статистика"},
        {"leaderboard", "Лидерборды"},
        {"achievements", "Награды"},
        {"skins", "Рубашки"},
        {"rules", "Правила"},
        {"drawNumber", "Номер раздачи"},
        {"quests", "Квесты"},
        {"settings", "Настройки"},
        {"disableAds", "Убрать рекламу"},
        {"restorePurchases", "Восстановить покупки"},

        {"gamesQuantity", "Сыграно игр"},
        {"winQuantity", "Побед"},
        {"lostQuantity", "Поражений"},
        {"percentage", "Процент побед"},

        {"drawOne", "Раздача по одной карте"},
        {"drawThree", "Раздача по три карты"},
        {"oneSuit", "Одна масть"},
        {"twoSuits", "Две масти"},
        {"fourSuits", "Четыре масти"},

        {"buttonNext", "ДАЛЕЕ"},
        {"buttonPrev", "НАЗАД"},
        {"buttonNewShuffle", "НОВАЯ ИГРА"},
        {"buttonCancel", "ОТМЕНА"},
        {"buttonOtherGame", "ДРУГОЙ ПАСЬЯНС"},
        {"buttonAccept", "ПРИМЕНИТЬ"},
        {"buttonDeal", "РАЗДАТЬ"},
        {"buttonLogin", "КОНЕЧНО!"},
        {"buttonShare", "ПОДЕЛИТЬСЯ"},
        {"buttonAdsDisable", "ОТКЛЮЧИТЬ"},
        {"buttonSkip", "НЕ ВЕРЮ!"},

        {"rulesTitle", "Правила"},
        {"newShuffleTitle", "Новая игра?"},
        {"newShuffleContent", "Вы уверены, что хотите начать новую игру? Текущая игра будет считаться проигранной."},
        {"victoryTitle", "Победа!"},
        {"victoryShuffle", "Расклад #"},
        {"victoryMoves", "Ходы"},

        {"cardWins", "Победы"},
        {"cardOverall", "Всего"},
        {"cardTime", "Время"},
        {"cardBestTime", "Лучшее время"},
        {"cardScore", "Счет"},

        {"settingsTitle", "Настройки"},
        {"cardSound", "Звук"},
        {"cardMusic", "Музыка"},
        {"cardAutoComplete", "Автосборка"},

        {"loginTitle", "Логин"},
        {"loginContent", "Подключите Google+, чтобы получать награды и соревноваться с другими игроками."},
        {"shuffleTitle", "Номер раздачи"},
        {"autoCompleteTitle", "Автосборка"},
        {"autoCompleteContent", "С этой партией уже все ясно. Давай я закончу за тебя?"},
        {"previewTitle", "Превью"},
        {"defeatTitle", "Поражение"},
        {"defeatContent", "К сожалению больше не осталось ходов."},

        {"shareString", "Я разложил расклад {0} в пасьянсе {1} и набрал {2} очков. Сможешь лучше?"},
        {"scoreString", "Счет: {0} Время: {1}"},
        {"spiderAlertTitle", "Ошибка"},
        {"spiderAlertContent", "На поле не должно быть пустых столбцов"},

        {"iosInappTitle", "Отключить рекламу?"},

        {"promoTitle", "Устал от рекламы?"},
        {"promoContent", "Отключить рекламу"},

        {"notificationText", "Самое время пройти ежедневный квест!"}
        
    };

    /// <summary>
    /// English table, the fallback for every other system language. In shareString the placeholders
    /// appear in the order score, game, draw, yet {0} is still the draw number, {1} the game name
    /// and {2} the score, as in the Russian text. In scoreString, {0} is the score and {1} the
    /// time.
    /// </summary>
    static Dictionary<string, string> engStrings = new Dictionary<string, string>()
    {
        {"klondike", "Klondike"},
        {"spider", "Spider"},
        {"freeCell", "Free Cell"},
        {"pyramid", "Pyramid"},
        {"tripeaks", "TriPeaks"},
        {"games", "Games"},
        {"stats", "Stats"},
        {"leaderboard", "Leaderboards"},
        {"achievements", "Achievements"},
        {"skins", "Skins"},
        {"rules", "Rules"},
        {"drawNumber", "Draw number"},
        {"quests", "Quests"},
        {"settings", "Settings"},
        {"disableAds", "Disable ads"},
        {"restorePurchases", "Restore purchases"},


        {"gamesQuantity", "Played draws"},
        {"winQuantity", "Wins"},
        {"lostQuantity", "Defeats"},
        {"percentage", "Win percentage"},

        {"drawOne", "Draw one card"},
        {"drawThree", "Draw three cards"},
        {"oneSuit", "One suit"},
        {"twoSuits", "Two suits"},
        {"fourSuits", "Four suits"},

        {"buttonNext", "NEXT"},
        {"buttonPrev", "BACK"},
        {"buttonNewShuffle", "NEW DRAW"},
        {"buttonCancel", "CANCEL"},
        {"buttonOtherGame", "ANOTHER SOLITAIRE"},
        {"buttonAccept", "APPLY"},
        {"buttonDeal", "DRAW"},
        {"buttonLogin", "SURE"},
        {"buttonShare", "SHARE"},
        {"buttonAdsDisable", "DISABLE"},
        {"buttonSkip", "NO WAY!"},

        {"rulesTitle", "Rules"},
        {"newShuffleTitle", "New draw?"},
        {"newShuffleContent", "Are you sure to start a new draw? Current progress will be lost."},
        {"victoryTitle", "Win"},
        {"victoryShuffle", "Draw #"},
        {"victoryMoves", "Moves"},

        {"cardWins", "Wins"},
        {"cardOverall", "Overall"},
        {"cardTime", "Time"},
        {"cardBestTime", "Best Time"},
        {"cardScore", "Score"},

        {"settingsTitle", "Settings"},
        {"cardSound", "Sound"},
        {"cardMusic", "Music"},
        {"cardAutoComplete", "Autocomplete"},

        {"loginTitle", "Login"},
        {"loginContent", "Please login to check the statistics and compare it with other players"},
        {"shuffleTitle", "Draw #"},
        {"autoCompleteTitle", "Autocomplete"},
        {"autoCompleteContent", "Do you want to auto complete?"},
        {"previewTitle", "Preview"},
        {"defeatTitle", "Defeat"},
        {"defeatContent", "Unfortunately there are no moves left."},

        {"shareString", "I scored {2} in {1} draw # {0}. Can you beat me?"},
        {"scoreString", "Score: {0} Time: {1}"},
        {"spiderAlertTitle", "Error"},
        {"spiderAlertContent", "Please fill empty table columns "},

        {"iosInappTitle", "Disable ads?"},

        {"promoTitle", "Tired of ads?"},
        {"promoContent", "Disable it forever"},

        {"notificationText", "Time for daily quest! You'd never want to miss those!"}

    };

    /// <summary>
    /// The language is re-read on every call rather than cached, so a changed device language shows
    /// on the next lookup. Example: with Ukrainian as the system language, GetString("stats")
    /// returns the Russian entry; with French it returns "Stats".
    /// </summary>
    public static string GetString(string id) {
        Dictionary<string, string> strings = null;

        switch(Application.systemLanguage){
            case SystemLanguage.Russian:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Ukrainian:
                strings = ruStrings;
                break;
            default: 
                strings = engStrings;
                break;
        }

        // A missing id, including one that differs only in case, returns string.Empty instead of
        // throwing KeyNotFoundException, so it shows as a blank label. The id must not be null,
        // since Dictionary.ContainsKey throws ArgumentNullException for null.
        if (strings.ContainsKey(id))
        {
            return strings[id];
        }
        else {
            return string.Empty;
        }
        
    }

    /// <summary>
    /// Collapses each variant id to its base game's display name, so both Klondike variants share
    /// one title. Example: "spider_4" reaches the spider cases and returns GetString("spider"),
    /// which is "Spider" or its Russian entry. Ids not listed return an empty string.
    /// </summary>
    public static string GetGameName(string gameId)
    {
        switch (gameId)
        {
            case "klondike_1":
            case "klondike_3":
                return GetString("klondike");
            case "spider_1":
            case "spider_2":
            case "spider_4":
                return GetString("spider");
            case "pyramid_1":
            case "pyramid_3":
                return GetString("pyramid");
            // The game id is all lower case but the text key is "freeCell", so the id cannot be
            // passed straight to GetString.
            case "freecell":
                return GetString("freeCell");
            case "tripeaks":
                return GetString("tripeaks");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the variant subtitle: the draw count or the suit count. Pyramid reuses the drawOne
    /// and drawThree texts. freecell and tripeaks have no variant and fall through to the
    /// empty-string default.
    /// </summary>
    public static string GetGameSubstring(string gameId)
    {
        switch (gameId)
        {
            case "klondike_1":
                return GetString("drawOne");
            case "klondike_3":
                return GetString("drawThree");
            case "spider_1":
                return GetString("oneSuit");
            case "spider_2":
                return GetString("twoSuits");
            case "spider_4":
                return GetString("fourSuits");
            case "pyramid_1":
                return GetString("drawOne");
            case "pyramid_3":
                return GetString("drawThree");
            default:
                return string.Empty;
        }
    }


    /// <summary>
    /// Uses the same three-language test as GetString, so the rules come out in the same language
    /// as the labels. Each array entry is one paragraph, and every game in the tables has exactly
    /// one.
    /// </summary>
    public static string[] GetRules(string gameId)
    {
        switch(Application.systemLanguage){
            case SystemLanguage.Russian:
            case SystemLanguage.Belarusian:
            case SystemLanguage.Ukrainian:
                return GetRulesRu(gameId);
            default: 
                return GetRulesEn(gameId);
        }
    }

    /// <summary>
    /// Variant ids of one game share a text. An unknown id yields an empty array, not null, so
    /// callers can read Length directly. A new array is built on each call, so changing it does not
    /// affect later calls.
    /// </summary>
    private static string[] GetRulesRu(string gameId)
    {
        switch (gameId)
        {
            case "klondike_1":
            case "klondike_3":
            return new string[] {
                "Неустаревающая классика, если вам нравилось раскладывать «Косынку» в Windows, то вам обязательно придется по душе эта игра."
            };
            case "spider_1":
            case "spider_2":
            case "spider_4":
                return new string[] {
                    "Попробуйте разобрать восемь колонок карт, потратив как можно меньше ходов. Играйте с одной мастью, пока не освоитесь, а затем попробуйте свои силы в игре с двумя или даже четырьмя мастями."
            };
            case "pyramid_1":
            case "pyramid_3":
                return new string[] {
                    "Подбирайте пары карт, дающие в сумме 13, чтобы удалить их с поля. Постарайтесь добраться до вершины пирамиды. Посмотрим, чего вы сможете добиться в этой обманчиво легкой и необычайно увлекательной игре, популярность которой неуклонно растет!"
            };
            case "freecell":
                return new string[] {
                    "Используйте четыре свободных ячейки для перемещения карт, стараясь расчистить игровое поле. Этот пасьянс раскладывается всегда, надо только продумывать ходы наперёд."
            };
            case "tripeaks":
                return new string[] {
                    "Выбирайте карты по убыванию или возрастанию старшинства, зарабатывая очки. Сколько полей вы сможете расчистить, прежде чем у вас закончатся раздачи?."
            };
            default:
                return new string[] { };
        }
    }

    /// <summary>
    /// Has the same id cases as GetRulesRu. An id added to only one of the two switches leaves the
    /// other language with an empty rules array.
    /// </summary>
    private static string[] GetRulesEn(string gameId)
    {
        switch (gameId)
        {
            case "klondike_1":
            case "klondike_3":
            return new string[] {
                "This version is the timeless classic that many people just call \"Solitaire\". Try to clear all the cards from the table using one or three-card draw."
            };
            case "spider_1":
            case "spider_2":
            case "spider_4":
                return new string[] {
                    "Eight columns of cards await your attempts to clear them with the fewest moves possible. Start out playing with a single suit until you’re comfortable, and then see how you fare when using two or even all four suits in a game."
            };
            case "pyramid_1":
            case "pyramid_3":
                return new string[] {
                    "Pair two cards that add up to 13 in order to remove them from the board. Try to reach the top of the pyramid. See how many boards you can clear and how high you can score in this highly addictive card game!"
            };
            case "freecell":
                return new string[] {
                    "Use four extra cells to move cards around as you try to clear all cards from the table. More strategic than the Klondike version, FreeCell rewards players who think several moves ahead."
            };
            case "tripeaks":
                return new string[] {
                    "Select cards in a sequence, either up or down, to earn points and clear the board. How many boards can you clear before you run out of deals?"
            };
            default:
                return new string[] { };
        }
    }


}
