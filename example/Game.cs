/*
 * Drives the game from text commands the way a player would. Run splits a line and hands it to one
 * handler. Each handler finds a UI object under the UIHolder's transform or a card on the table,
 * then acts on it through its component or through the simulated Input. Every command except show
 * and unknown ones is followed by Settle, so the next command sees a scene at rest. Show builds a
 * text picture of the top bar, the layout, the open drawer, each active screen and the
 * GameController's deck and spots. Start registers the levels before it starts the host.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using SoliterPack;
using StandIns;

namespace Example
{
    /// <summary>
    /// The user's side of the screen: touches, button presses, typing, turning the device, and a
    /// printout of what the screen shows.
    /// </summary>
    public class Game
    {
        // Self-destroying effects are not waited for.
        static readonly Type[] effects = { typeof(HintEffect), typeof(DestroyOnTime), typeof(EmitScript) };
        /// <summary>
        /// Makes the numbers Show prints use a dot as the decimal separator whatever the machine's
        /// culture.
        /// </summary>
        static readonly System.Globalization.CultureInfo Invariant = System.Globalization.CultureInfo.InvariantCulture;

        public void Start()
        {
            // Builders are registered first so the host can build level 0 and the later levels
            // from them.
            Levels.Register();
            Host.Start();
            Settle();
        }

        public void Settle()
        {
            Host.Settle(120f, effects);
        }

        // Runs one command and returns what it has to say (reports are printed as they happen).
        public string Run(string line)
        {
            // The limit of three parts keeps spaces inside the third word, so "type
            // shuffleCard/content a b" sets the field to "a b". Program passes only trimmed,
            // non-blank lines, so parts[0] exists.
            string[] parts = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1] : "";
            string result = "";
            switch (parts[0])
            {
                case "tap":
                    result = Tap(arg);
                    break;
                case "press":
                    result = Press(arg);
                    break;
                case "toggle":
                    result = Toggle(arg);
                    break;
                case "type":
                    result = Type(arg, parts.Length > 2 ? parts[2] : "");
                    break;
                case "rotate":
                    result = Rotate(arg);
                    break;
                case "wait":
                    // The argument is parsed with the invariant culture, so "0.5" means half a
                    // second; wait returns no text but still settles afterwards.
                    Host.RunSeconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "show":
                    // show returns at once and skips Settle, so looking at the scene never
                    // advances it.
                    return Show();
                default:
                    // Unknown commands also return before Settle.
                    return "unknown command: " + parts[0] + "\n";
            }
            Settle();
            return result;
        }

        static Transform UIRoot()
        {
            UIHolder holder = UnityEngine.Object.FindObjectOfType<UIHolder>();
            // Unity's overloaded bool conversion makes a missing or destroyed holder count as
            // absent, so callers get null and refuse the command.
            return holder ? holder.transform : null;
        }

        string Press(string path)
        {
            Transform root = UIRoot();
            // The path is relative to the UI root, such as "drawer/buttons/games" or
            // "rulesCard/next".
            Transform t = root ? root.Find(path) : null;
            Button button = t ? t.GetComponent<Button>() : null;
            if (button == null)
            {
                return "no button " + path + "\n";
            }
            // This line is reached only when root exists, because a null root leaves button null
            // above.
            RectTransform drawer = root.Find("drawer").GetComponent<RectTransform>();
            // The drawer counts as closed while it is slid left (negative anchored x), so its
            // buttons are refused even though they stay active; Show uses the same test to decide
            // whether to list them.
            bool inClosedDrawer = path.StartsWith("drawer/") && drawer.anchoredPosition.x < 0;
            if (!t.gameObject.activeInHierarchy || inClosedDrawer)
            {
                return "refused: " + path + " is hidden\n";
            }
            if (!button.interactable)
            {
                return "refused: " + path + " is not interactable\n";
            }
            // Invoking onClick runs the listeners directly, with no pointer event, after the
            // visibility and interactable checks a finger would face.
            button.onClick.Invoke();
            return "";
        }

        string Toggle(string path)
        {
            Transform root = UIRoot();
            Transform t = root ? root.Find(path) : null;
            Toggle toggle = t ? t.GetComponent<Toggle>() : null;
            if (toggle == null || !t.gameObject.activeInHierarchy)
            {
                return "refused: no visible toggle " + path + "\n";
            }
            // The state is flipped directly rather than by a click, and the reply gives the new
            // state, e.g. "settingsCard/values/sound is off".
            toggle.isOn = !toggle.isOn;
            return path + " is " + (toggle.isOn ? "on" : "off") + "\n";
        }

        string Type(string path, string text)
        {
            Transform root = UIRoot();
            Transform t = root ? root.Find(path) : null;
            InputField field = t ? t.GetComponent<InputField>() : null;
            if (field == null || !t.gameObject.activeInHierarchy)
            {
                return "refused: no visible input field " + path + "\n";
            }
            // The text replaces the whole content; an omitted third word leaves the field empty.
            field.text = text;
            return "";
        }

        string Rotate(string side)
        {
            // Any word other than "landscape" means portrait.
            bool landscape = side == "landscape";
            Input.deviceOrientation = landscape ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
            // Width and height are rebuilt from the short and long sides, so turning the same way
            // twice changes nothing: 720x1280 becomes 1280x720 for landscape, and portrait turns
            // it back.
            int shortSide = Math.Min(Screen.width, Screen.height);
            int longSide = Math.Max(Screen.width, Screen.height);
            Screen.width = landscape ? longSide : shortSide;
            Screen.height = landscape ? shortSide : longSide;
            // The scene notices a turn 0.8 seconds after the last one at the soonest.
            Host.RunSeconds(1f);
            return "";
        }

        // Touches the object at a point where it is the topmost thing, or at its middle when
        // nothing of it is on top (a held card, a covered one).
        string Tap(string name)
        {
            GameObject target = Find(name);
            if (target == null)
            {
                return "nothing named " + name + " on the table\n";
            }
            Camera camera = Camera.main;
            Vector3 point = target.transform.position;
            BoxCollider2D box = target.GetComponent<BoxCollider2D>();
            if (box != null)
            {
                bool found = false;
                // Samples a 5-by-9 grid over 95% of the box, row by row from the top-left. For a
                // 1.2 by 1.7 card the first point is 0.57 left of the centre and about 0.81 above
                // it. The first point where the raycast reports this card's own box wins, so the
                // touch lands where no other collider answers first.
                for (int iy = 0; iy <= 8 && !found; iy++)
                {
                    for (int ix = 0; ix <= 4 && !found; ix++)
                    {
                        Vector3 p = target.transform.position + new Vector3((ix / 4f - 0.5f) * box.size.x * 0.95f, (0.5f - iy / 8f) * box.size.y * 0.95f, 0);
                        RaycastHit2D hit = Physics2D.Raycast(p, Vector2.zero);
                        if (hit.collider == box)
                        {
                            point = p;
                            found = true;
                        }
                    }
                }
            }
            // The press and the release get separate frames, so the scene's input handling sees
            // the button go down and then up at the same screen point.
            Input.mousePosition = camera.WorldToScreenPoint(point);
            Input.buttonHeld = true;
            Host.Frame();
            Input.buttonHeld = false;
            Host.Frame();
            return "";
        }

        // A name (the face-up one first where cards share a name), or SPOT/N for card N of a spot.
        static GameObject Find(string name)
        {
            // LastIndexOf lets the spot part itself contain slashes; a slash at position 0 is not
            // treated as a spot path.
            int slash = name.LastIndexOf('/');
            if (slash > 0)
            {
                GameObject spot = GameObject.Find(name.Substring(0, slash));
                int index;
                CardPack pack = spot ? spot.GetComponent<CardPack>() : null;
                // A spot without a CardPack, a non-number, or an index outside 0..Count-1 gives
                // null, with no fallback to a plain name lookup.
                if (pack != null && int.TryParse(name.Substring(slash + 1), out index) && index >= 0 && index < pack.cards.Count)
                {
                    return pack.cards[index].gameObject;
                }
                return null;
            }
            GameObject best = null;
            foreach (Card card in UnityEngine.Object.FindObjectsOfType<Card>())
            {
                // The first match is kept until a face-up one appears, and each later face-up
                // match replaces it. So the last face-up card found wins, and a face-down card is
                // used only when no match is face up.
                if (card.name == name && (best == null || card.faceUp))
                {
                    best = card.gameObject;
                }
            }
            // Falls back to any object with that name, such as "deck" or a spot.
            return best != null ? best : GameObject.Find(name);
        }

        public string Show()
        {
            StringBuilder s = new StringBuilder();
            Transform root = UIRoot();
            if (root == null)
            {
                return "no ui\n";
            }
            UIController ui = root.GetComponent<UIController>();
            s.Append("screen: ").Append(ui.currentState).Append("\n");
            Transform top = root.Find("topbar");
            s.Append("top: ").Append(top.Find("sectionName").GetComponent<Text>().text);
            // The score is shown only while its text object is active; the loop below lists each
            // active top-bar child that has a Button.
            if (top.Find("scoreText").gameObject.activeSelf)
            {
                s.Append(" | ").Append(top.Find("scoreText").GetComponent<Text>().text);
            }
            s.Append(" | buttons:");
            foreach (Transform child in top)
            {
                if (child.gameObject.activeSelf && child.GetComponent<Button>() != null)
                {
                    s.Append(" ").Append(child.name);
                }
            }
            s.Append("\n");
            RectTransform drawer = root.Find("drawer").GetComponent<RectTransform>();
            // Screen size, background camera size and the lower anchor of the drawer's button
            // column, with two decimals each, e.g. "layout: 720x1280, background camera 7.68,
            // ...".
            s.Append("layout: ").Append(Screen.width).Append("x").Append(Screen.height)
                .Append(", background camera ").Append(root.Find("backgroundCamera").GetComponent<Camera>().orthographicSize.ToString("0.00", Invariant))
                .Append(", drawer buttons from ").Append(drawer.Find("buttons").GetComponent<RectTransform>().anchorMin.y.ToString("0.00", Invariant));
            // Camera.main is null when no active camera is tagged MainCamera; the table camera
            // part is then left out.
            if (Camera.main != null)
            {
                s.Append(", table camera ").Append(Camera.main.orthographicSize.ToString("0.00", Invariant));
            }
            s.Append("\n");
            // This is the same open test Press uses, so the drawer's buttons are listed only when
            // Press would accept them.
            if (drawer.anchoredPosition.x >= 0)
            {
                s.Append("drawer:");
                foreach (Transform child in drawer.Find("buttons"))
                {
                    if (child.gameObject.activeSelf)
                    {
                        s.Append(" ").Append(child.name);
                    }
                }
                s.Append("\n");
            }
            // The skipped names are printed above or not at all; any other active child of the
            // root is described as an open screen.
            foreach (Transform screen in root)
            {
                switch (screen.name)
                {
                    case "drawer":
                    case "topbar":
                    case "emptyPress":
                    case "screenBack":
                    case "backgroundCamera":
                        continue;
                }
                if (screen.gameObject.activeSelf)
                {
                    Describe(screen, screen.name, s);
                }
            }
            GameController game = GameController.instance;
            if (game != null)
            {
                s.Append("table (").Append(GlobalStat.currentGameId).Append(", draw #").Append(GlobalStat.gameSeed).Append("):\n");
                s.Append("  deck: ").Append(game.deck.cards.Count).Append(" cards").Append(Hint(game.deck.transform)).Append("\n");
                foreach (CardSpot spot in game.spots)
                {
                    Vector3 p = spot.transform.position;
                    s.Append("  ").Append(spot.name).Append(" (").Append(p.x.ToString("0.00", Invariant)).Append(", ")
                        .Append(p.y.ToString("0.00", Invariant)).Append("):");
                    foreach (Card card in spot.cards)
                    {
                        // Face-down cards print as "##" so their names stay hidden. "*" marks a
                        // card whose collider is off, and "(hint)" one that carries a hint effect,
                        // e.g. "column3: ## ## NAME*(hint)".
                        s.Append(" ").Append(card.faceUp ? card.name : "##");
                        if (!card.collider2D.enabled)
                        {
                            s.Append("*");
                        }
                        s.Append(Hint(card.transform));
                    }
                    s.Append("\n");
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Only direct children are checked, which is where a hint under the deck or a card is
        /// looked for.
        /// </summary>
        static string Hint(Transform t)
        {
            foreach (Transform child in t)
            {
                if (child.GetComponent<HintEffect>() != null)
                {
                    return "(hint)";
                }
            }
            return "";
        }

        // The texts, fields, toggles, pictures and buttons of an open screen.
        static void Describe(Transform t, string path, StringBuilder s)
        {
            // This is checked on every node, so an inactive child hides its whole subtree even
            // when its screen is active.
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            Text text = t.GetComponent<Text>();
            if (text != null && text.text != "")
            {
                // Trailing newlines are dropped and inner ones become " / ", so each text stays on
                // one output line; empty texts are skipped.
                s.Append("  ").Append(path).Append(": ").Append(text.text.TrimEnd('\n').Replace("\n", " / ")).Append("\n");
            }
            InputField field = t.GetComponent<InputField>();
            if (field != null)
            {
                s.Append("  ").Append(path).Append(": [").Append(field.text).Append("]\n");
            }
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle != null)
            {
                s.Append("  ").Append(path).Append(": ").Append(toggle.isOn ? "on" : "off").Append("\n");
            }
            Image image = t.GetComponent<Image>();
            // A button's own image is left out, so only pictures that are not buttons are named by
            // sprite.
            if (image != null && image.sprite != null && t.GetComponent<Button>() == null)
            {
                s.Append("  ").Append(path).Append(": picture ").Append(image.sprite.name).Append("\n");
            }
            Button button = t.GetComponent<Button>();
            if (button != null && !button.interactable)
            {
                // Interactable buttons print nothing; only disabled ones are marked, matching what
                // Press refuses.
                s.Append("  ").Append(path).Append(": (not interactable)\n");
            }
            foreach (Transform child in t)
            {
                // Paths grow as parent/child, starting with the screen name, which is the form
                // Press, Toggle and Type take relative to the UI root.
                Describe(child, path + "/" + child.name, s);
            }
        }
    }
}
