/*
 * Builds levels and prefabs in code. Register hands the host a builder for each level index and
 * name, and one for each prefab path. The builders create objects only through Child and UI, so
 * every object is a named child that Game's path lookups can reach. BuildUI lays out the whole UI
 * under one root holding the UIHolder and UIController. The table levels come from Tables, and the
 * card, hint and effect builders fill in an object the host passes to them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SoliterPack;
using StandIns;

namespace Example
{
    /// <summary>
    /// Builds in code what the engine's scenes and prefabs would hold: only the names and
    /// components that the scripts look up.
    /// </summary>
    public static class Levels
    {
        public static void Register()
        {
            // Index 0 is the start level, 1 the UI and 2 to 6 the five table games.
            Host.RegisterLevel(0, "start", BuildStart);
            Host.RegisterLevel(1, "ui", BuildUI);
            Host.RegisterLevel(2, "Klondike", Tables.BuildKlondike);
            Host.RegisterLevel(3, "Spider", Tables.BuildSpider);
            Host.RegisterLevel(4, "Pyramid", Tables.BuildPyramid);
            Host.RegisterLevel(5, "FreeCell", Tables.BuildFreeCell);
            Host.RegisterLevel(6, "TriPeaks", Tables.BuildTriPeaks);

            Host.RegisterPrefab("prefabs/card", BuildCard);
            // These UI prefabs also ask for a RectTransform, as every object made through UI gets
            // one.
            Host.RegisterPrefab("prefabs/ui/gameCard", BuildGameCard, typeof(RectTransform));
            Host.RegisterPrefab("prefabs/ui/statCard", BuildStatCard, typeof(RectTransform));
            Host.RegisterPrefab("prefabs/ui/skinCard", BuildSkinCard, typeof(RectTransform));
            Host.RegisterPrefab("prefabs/hint", BuildHint);
            Host.RegisterPrefab("prefabs/victoryEffect", BuildVictoryEffect);
        }

        /// <summary>
        /// Passing false for worldPositionStays keeps local values, so a child starts at its
        /// parent's origin; a null parent leaves the object at the scene root.
        /// </summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            return go;
        }

        // A UI object: a RectTransform and the given components.
        public static GameObject UI(GameObject parent, string name, params Type[] components)
        {
            // RectTransform goes first, so Unity creates it in place of the plain Transform before
            // adding the other components.
            Type[] all = new Type[components.Length + 1];
            all[0] = typeof(RectTransform);
            components.CopyTo(all, 1);
            return Child(parent, name, all);
        }

        // A button with a "title" text.
        public static GameObject TitledButton(GameObject parent, string name)
        {
            // Press paths point at the button itself; its title text shows up in Show as a
            // separate path ending in "/title".
            GameObject button = UI(parent, name, typeof(Image), typeof(Button));
            UI(button, "title", typeof(Text));
            return button;
        }

        public static GameObject MainCamera(float size)
        {
            GameObject camera = Child(null, "Main Camera", typeof(Camera));
            // Camera.main looks for this tag, and Tap and Show both rely on it.
            camera.tag = "MainCamera";
            // At z -10 the camera sits in front of the table, whose spots lie between z 0 and z
            // -3.
            camera.transform.position = new Vector3(0, 0, -10);
            camera.GetComponent<Camera>().orthographicSize = size;
            return camera;
        }

        static void BuildStart()
        {
            MainCamera(8f);
            Child(null, "GameInitializer", typeof(GameInitializer));
            Child(null, "SceneController", typeof(SceneController));
        }

        static void BuildUI()
        {
            // This root is the one Game finds through UIHolder, and its UIController's
            // currentState is the screen Show reports.
            GameObject ui = UI(null, "ui", typeof(UIHolder), typeof(UIController), typeof(MusicManager), typeof(AudioSource));
            // The music clip is set to loop.
            ui.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("sounds/music");
            ui.GetComponent<AudioSource>().loop = true;

            GameObject background = Child(ui, "backgroundCamera", typeof(Camera));
            background.GetComponent<Camera>().orthographicSize = 7.68f;

            GameObject drawer = UI(ui, "drawer", typeof(Image));
            drawer.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 1280);
            GameObject buttons = UI(drawer, "buttons");
            // Each name becomes drawer/buttons/NAME for Press, with a title text and an Animator.
            string[] drawerButtons = { "games", "stat", "leaderboard", "achievements", "skins", "rules", "shuffle", "quests", "settings", "disableAds", "restorePurchases" };
            foreach (string name in drawerButtons)
            {
                TitledButton(buttons, name).AddComponent<Animator>();
            }

            GameObject topbar = UI(ui, "topbar");
            // Top-bar buttons carry no title text, unlike the drawer's buttons.
            string[] topButtons = { "menu", "undo", "redo", "newshuffle", "hint" };
            foreach (string name in topButtons)
            {
                UI(topbar, name, typeof(Image), typeof(Button));
            }
            UI(topbar, "scoreText", typeof(Text));
            UI(topbar, "sectionName", typeof(Text));

            // Show skips emptyPress and screenBack when listing screens.
            UI(ui, "emptyPress", typeof(Image), typeof(Button));
            UI(ui, "screenBack", typeof(Image), typeof(Button));

            // The games, statistics and skins screens each get an empty "cards" container.
            UI(UI(ui, "games"), "cards");
            UI(UI(ui, "statistics"), "cards");
            UI(UI(ui, "skins"), "cards");

            GameObject rules = UI(ui, "rulesCard");
            UI(rules, "title", typeof(Text));
            UI(rules, "content", typeof(Text));
            TitledButton(rules, "prev");
            TitledButton(rules, "next");

            GameObject confirmation = UI(ui, "confirmationCard");
            UI(confirmation, "title", typeof(Text));
            UI(confirmation, "content", typeof(Text));
            TitledButton(confirmation, "cancel");
            TitledButton(confirmation, "accept");

            GameObject victory = UI(ui, "victoryCard");
            UI(victory, "title", typeof(Text));
            UI(victory, "content", typeof(Text));
            UI(victory, "values", typeof(Text));
            UI(victory, "winRate", typeof(Text));
            TitledButton(victory, "share");
            TitledButton(victory, "newGame");
            TitledButton(victory, "otherGame");

            GameObject shuffle = UI(ui, "shuffleCard");
            UI(shuffle, "title", typeof(Text));
            // The shuffle card's content is an input field, which Type fills as
            // "shuffleCard/content".
            UI(shuffle, "content", typeof(InputField));
            TitledButton(shuffle, "cancel");
            TitledButton(shuffle, "deal");

            GameObject settings = UI(ui, "settingsCard");
            UI(settings, "title", typeof(Text));
            GameObject content = UI(settings, "content");
            UI(content, "sound", typeof(Text));
            UI(content, "autoComplete", typeof(Text));
            GameObject values = UI(settings, "values");
            // Toggle paths are settingsCard/values/NAME; music has a toggle but no label under
            // content.
            UI(values, "sound", typeof(Toggle));
            UI(values, "music", typeof(Toggle));
            UI(values, "autoComplete", typeof(Toggle));
            TitledButton(settings, "cancel");
            TitledButton(settings, "accept");

            GameObject preview = UI(ui, "cardsPreview");
            UI(preview, "title", typeof(Text));
            string[] images = { "king", "queen", "jack", "back" };
            foreach (string name in images)
            {
                UI(preview, name, typeof(Image));
            }
            TitledButton(preview, "cancel");
            TitledButton(preview, "accept");

            // Both promo screens share the same panel layout, reached as NAME/panel/accept or
            // NAME/panel/cancel.
            string[] promos = { "promoLandscape", "promoPortrait" };
            foreach (string name in promos)
            {
                GameObject panel = UI(UI(ui, name), "panel");
                UI(panel, "title", typeof(Text));
                UI(panel, "content", typeof(Text));
                TitledButton(panel, "accept");
                TitledButton(panel, "cancel");
            }
        }

        static void BuildCard(GameObject card)
        {
            card.AddComponent<Card>();
            // The collider has the table's card size, which Tap samples over and which also sizes
            // the spot and deck colliders.
            card.AddComponent<BoxCollider2D>().size = new Vector2(Tables.cardWidth, Tables.cardHeight);
            Child(card, "face", typeof(SpriteRenderer));
            Child(card, "back", typeof(SpriteRenderer));
        }

        static void BuildGameCard(GameObject card)
        {
            card.AddComponent<Image>();
            card.AddComponent<Button>();
            GameObject back = UI(card, "back", typeof(Image));
            UI(back, "icon", typeof(Image));
            UI(back, "pic", typeof(Image));
            UI(back, "title", typeof(Text));
            GameObject text = UI(back, "text");
            UI(text, "scoreValue", typeof(Text));
            UI(text, "victoriesValue", typeof(Text));
        }

        static void BuildStatCard(GameObject card)
        {
            UI(card, "back", typeof(Image));
            UI(card, "title", typeof(Text));
            UI(card, "subTitle", typeof(Text));
            UI(card, "contents", typeof(Text));
            UI(card, "values", typeof(Text));
        }

        static void BuildSkinCard(GameObject card)
        {
            card.AddComponent<Image>();
            card.AddComponent<Button>();
        }

        static void BuildHint(GameObject hint)
        {
            // The hint sprite is loaded from the resources under "textures/hint".
            hint.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("textures/hint");
            hint.AddComponent<HintEffect>();
            // HintEffect lets Show mark the parent with "(hint)". HintEffect and DestroyOnTime are
            // both in Game's list of effects that Settle does not wait for.
            hint.AddComponent<DestroyOnTime>().lifeTime = 2f;
        }

        static void BuildVictoryEffect(GameObject effect)
        {
            effect.AddComponent<ParticleSystem>();
            // EmitScript is also in that list, so a victory effect does not hold up settling.
            effect.AddComponent<EmitScript>();
        }
    }
}
