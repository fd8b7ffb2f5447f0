// The host's part, and no more: creates one GameObject holding the bootstrap named on the command line (as the
// scene would) and runs the Unity stand-in's frames until Application.Quit or the limit given.
// The scene's other objects named after it (e.g. GameUIManager) are made first, under the bootstrap's object, their
// serialized fields filled with blank placeholders, as the scene (which is not in the repository) would hold them;
// every object wakes before the first frame, as when a scene loads.
// A scene named on the command line (Scenes: MonocleMainScene, ...) loads its objects, the bootstrap first; so does
// each scene the game loads (SceneManager.LoadScene hands its name here).
// Usage: player <Scene> | <Bootstrap> [SceneObject ...] [--frames N] [--seconds S]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monoclesandbox;
using strange.extensions.context.impl;

public static class Program
{
    // The scenes the host loads: a name and its objects' MonoBehaviour types, the bootstrap first, as the Unity
    // scenes (not in the repository) hold them. MonocleMainScene: the game's bootstrap, its UI manager and every
    // view that a game context initializer mediates and that no other view holds (the popups).
    public static readonly Dictionary<string, List<string>> Scenes = new Dictionary<string, List<string>>
    {
        ["MonocleMainScene"] = new List<string>
        {
            "GameBootstrap", "GameUIManager", "PopupManagerView", "ConnectionErrorView", "FtuePopupView",
            "BackgroundView", "Campaign3DView", "PvP3DView", "CharacterRenderView", "DebugPerformanceView", "DailyRewardsPopupView",
            "QuickPurchasePopupView", "PlayerDetailsPopupView", "PlayerBannedPopupView", "PlayerLevelUpPopupView",
            "SettingsPopupView", "TermsOfServicePopupView", "GuildDetailsPopupView", "GuildViewPopups",
            "ManageGuildPopupView", "PvPViewPopups", "MissionRewardsPopupView", "SimulateMissionPopupView",
            "InventoryItemDetailsPopupView", "CardLevelUpPopupView", "CardEquipmentLevelUpPopupView",
            "SkillUpgradePopupView",
        },
        // The tools' scenes: a bootstrap and its main view, which holds the tool's panels.
        ["CampaignToolScene"] = new List<string> { "CampaignToolBootstrap", "CT_TopMenuView" },
        ["ScheduleToolScene"] = new List<string> { "ST_Bootstrap", "ST_MainView" },
        ["AdminToolScene"] = new List<string> { "AT_Bootstrap", "AT_ScreenMaster", "AT_MainView" },
        ["IslandEditorScene"] = new List<string> { "IE_Bootstrap", "IE_MainView" },
        // The client's restart (RestartClientCommand) goes through these two on its way back to MonocleMainScene.
        ["RestartScene"] = new List<string> { "TransitionToTitleScene" },
        ["TitleScene"] = new List<string> { "TransitionToMainScene" },
        // The battle sets' scenes (SetRules' sceneName), which a battle loads beside the main scene: the environment.
        ["set_nostromo1"] = new List<string> { "BattleEnvironmentOrg" },
        ["set_arena1"] = new List<string> { "BattleEnvironmentOrg" },
        // The character sandbox: its entry and the camera locator whose animation it starts.
        ["SandboxScene"] = new List<string> { "SandboxEnvironmentInit", "CameraLocatorOrg" },
    };

    // What a scene sets in its objects' serialized fields, by the owner's type and field: where the camera locator's
    // start and end stand (a place is a Vector3), and its start move and turn, from the one to the other in a second.
    static readonly Dictionary<string, object> SceneValues = new Dictionary<string, object>
    {
        ["CameraLocatorOrg.startLocator"] = new Vector3(0f, 3f, -10f),
        ["CameraLocatorOrg.endLocator"] = new Vector3(0f, 1.5f, -5f),
        ["CameraLocatorOrg.cameraMoveStart"] = new CameraLocatorOrg.CameraLocatorAnimation { curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) },
        ["CameraLocatorOrg.cameraRotateStart"] = new CameraLocatorOrg.CameraLocatorAnimation { curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) },
    };

    // The tags that scene objects carry, by their component: the battle environment that the battle states find by its tag.
    static readonly Dictionary<string, string> Tags = new Dictionary<string, string>
    {
        ["BattleEnvironmentOrg"] = MonocleGameConstants.TAG_ENVIRONMENT_PARENT,
    };

    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: player <Scene> | <Bootstrap> [SceneObject ...] [--frames N] [--seconds S]");
            return 2;
        }

        int frames = -1;
        double seconds = -1;
        List<Type> sceneObjects = new List<Type>();
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--seconds") seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (FindType(args[i]) != null) sceneObjects.Add(FindType(args[i]));
            else return Unknown(args[i]);
        }

        UnityEngine.SceneManagement.SceneManager.sceneLoader = name => LoadScene(name);
        if (Scenes.ContainsKey(args[0])) LoadScene(args[0]);
        else if (FindType(args[0]) == null) return Unknown(args[0]);
        else LoadScene(FindType(args[0]), sceneObjects);

        double limit = seconds >= 0 ? seconds : 1e9;
        if (frames >= 0)
        {
            int n = 0;
            PlayerLoop.RunUntil(() => n++ >= frames, limit);
            PlayerLoop.Run(0);   // sends OnApplicationQuit if the game quit
        }
        else
        {
            PlayerLoop.Run(limit);
        }
        return 0;
    }

    /// <summary>Loads a scene of the table by its name and returns its bootstrap.</summary>
    public static Component LoadScene(string scene)
    {
        if (!Scenes.ContainsKey(scene))
        {
            Debug.LogError("Scene '" + scene + "' couldn't be loaded: it is not in the host's table of scenes");
            return null;
        }
        List<Type> types = Scenes[scene].Select(FindType).ToList();
        return LoadScene(types[0], types.Skip(1).ToList());
    }

    // The scene being loaded and its objects' components, which the serialized fields of the objects after them link to.
    static Transform sceneRoot;
    static readonly List<Component> sceneHeld = new List<Component>();

    // As the scene loads, every object wakes before the first frame: the scene's views, which live under the
    // bootstrap's object (the context view), wake first; the context mediates them when it is made.
    public static Component LoadScene(Type type, List<Type> sceneObjects)
    {
        GameObject go = new GameObject(type.Name);
        if (Tags.TryGetValue(type.Name, out string tag)) go.tag = tag;
        sceneRoot = go.transform;
        sceneHeld.Clear();
        foreach (Type sceneType in sceneObjects)
        {
            GameObject sceneGo = new GameObject(sceneType.Name);
            sceneGo.SetActive(false);
            sceneGo.transform.SetParent(go.transform, false);
            sceneHeld.Add(sceneGo.AddComponent(sceneType));
            Fill(sceneHeld[sceneHeld.Count - 1], 0);
            sceneGo.SetActive(true);
        }

        // The object's components and the links between them are in place before Awake; a scene object that is no
        // bootstrap (a context view) has its serialized fields filled as the others.
        if (type.Name != "LaunchAutoCombat" && typeof(ContextView).IsAssignableFrom(type)) return go.AddComponent(type);
        go.SetActive(false);
        Component bootstrap = go.AddComponent(type);
        if (type.Name == "LaunchAutoCombat") Link(bootstrap, "autoCombatManager");
        else Fill(bootstrap, 0);
        go.SetActive(true);
        return bootstrap;
    }

    static Type FindType(string name)
    {
        Assembly monocle = typeof(GameBootstrap).Assembly;
        return monocle.GetTypes().FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t));
    }

    static int Unknown(string name)
    {
        Console.Error.WriteLine("No MonoBehaviour named " + name + " in Monocle");
        return 2;
    }

    // Serialized fields as a scene holds them: strings empty, lists empty, a component or GameObject on a
    // child (or the one of that type above it), to a few levels, a prefab as an asset; art and other assets stay missing.
    static void Fill(Component owner, int depth) { Fill(owner, owner, depth); }

    // The fields of the owner, or of a serializable object that it holds (its parts are the owner's).
    static void Fill(object target, Component owner, int depth)
    {
        for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(object) && t != null; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                if (serialized && field.GetValue(target) is StringGameObjectDictionary panels && StorePanels.TryGetValue(owner.GetType().Name, out var byStore))
                    foreach (KeyValuePair<string, Type> panel in byStore)
                        panels.dictionary[panel.Key] = Add(Asset(field.Name + panels.dictionary.Count), panel.Value, owner.GetType(), depth + 1).gameObject;
                // An array the class sizes itself (new Image[3]) holds as many parts in the scene.
                if (serialized && field.GetValue(target) is Component[] sized)
                    for (int i = 0; i < sized.Length && depth < MaxDepth; i++)
                        if (sized[i] == null) sized[i] = (Component)Placeholder(owner, field.FieldType.GetElementType(), field.Name + i, depth);
                if (serialized && SceneValues.TryGetValue(owner.GetType().Name + "." + field.Name, out object set) && !(set is Vector3))
                    field.SetValue(target, set);
                if (!serialized || field.IsNotSerialized || field.IsInitOnly || field.GetValue(target) != null) continue;
                object value = Placeholder(owner, field.FieldType, field.Name, depth);
                if (value != null) field.SetValue(target, value);
            }
        }
    }

    // Nesting as deep as the views' own serialized parts go (an item's headshot in a carousel in a panel in a view).
    const int MaxDepth = 8;

    static object Placeholder(Component owner, Type type, string name, int depth)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) return Items(owner, type, name, depth);
        // Unity serializes no interface-typed field: it stays null.
        if (type.IsInterface) return null;
        // The combat's model (skills, combatants) is made by the combat at run time, never a part of a scene.
        if (typeof(jalvabex.prirovex.monocle.combat.Skill).IsAssignableFrom(type) || typeof(jalvabex.prirovex.monocle.combat.CombatCardState).IsAssignableFrom(type)) return null;
        // A serializable class of the game's is an object of its own in the scene, its fields filled.
        if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
            && type.Assembly == typeof(GameBootstrap).Assembly && type.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth)
        {
            object made = Activator.CreateInstance(type);
            Fill(made, owner, depth + 1);
            return made;
        }
        // A prefab (a field named so, for Instantiate and pools) is an asset: an inactive object outside the scene.
        bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
        if (type == typeof(GameObject))
        {
            Transform made = prefab ? Asset(name) : Child(owner, name);
            if (prefab && depth < MaxDepth)
                foreach (Type heldType in Held(owner, name)) Add(made, heldType, owner.GetType(), depth + 1);
            return made.gameObject;
        }
        if (type.IsAbstract) type = type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
        if (type == null || !typeof(Component).IsAssignableFrom(type) || depth >= MaxDepth) return null;
        // A Transform, graphic or button field names a part of its own (the objects above have theirs).
        if (type == typeof(Transform) || type == typeof(RectTransform))
        {
            Transform placed = prefab ? Asset(name) : Child(owner, name);
            if (SceneValues.TryGetValue(owner.GetType().Name + "." + name, out object place)) placed.localPosition = (Vector3)place;
            return placed;
        }
        bool part = typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type);
        for (Transform t = owner.transform; t != null && !prefab && !part; t = t.parent)
        {
            Component above = t.GetComponents<Component>().FirstOrDefault(c => type.IsInstanceOfType(c));
            if (above != null) return above;
        }
        // Or the one the scene holds among its objects that are no view (the admin tool's screen master).
        Transform top = owner.transform;
        while (top.parent != null) top = top.parent;
        Component inScene = prefab || top != sceneRoot ? null
            : sceneHeld.FirstOrDefault(c => type.IsInstanceOfType(c) && !(c is strange.extensions.mediation.impl.View));
        if (inScene != null) return inScene;
        // A prefab holds no scene view, nor the user it is made for (whose prefab holds the owner): its link to the view
        // or organizer that uses it (a row's parent view, a wall button's island map) is set in code.
        bool user = typeof(strange.extensions.mediation.impl.View).IsAssignableFrom(type)
            || PrefabHolds.Any(k => k.Key.StartsWith(type.Name + ".", StringComparison.Ordinal) && k.Value.Any(h => h.IsInstanceOfType(owner)));
        if (!prefab && user && !top.gameObject.activeSelf) return null;
        Transform child = prefab ? Asset(name) : Child(owner, name);
        Component added = Add(child, type, owner.GetType(), depth + 1);
        foreach (Type heldType in Held(owner, name)) Add(child, heldType, owner.GetType(), depth + 1);
        return added;
    }

    // What the owner's field holds (PrefabHolds), by the owner's type or a type it derives from.
    static Type[] Held(Component owner, string name)
    {
        Type[] held = null;
        for (Type o = owner.GetType(); o != null && held == null; o = o.BaseType) PrefabHolds.TryGetValue(o.Name + "." + name, out held);
        return held ?? Type.EmptyTypes;
    }

    // The component on its object with the engine components that it and its owner take from it, its fields filled.
    // A Button has its Image as its target graphic, as Unity's default button.
    static Component Add(Transform child, Type type, Type owner, int depth)
    {
        Component made = child.gameObject.AddComponent(type);
        IEnumerable<Type> asked = Asked(owner).Concat(Asked(type));
        if (made is Button) asked = asked.Append(typeof(Image));
        foreach (Type t in asked)
            if (!child.GetComponents<Component>().Any(c => t.IsInstanceOfType(c))) child.gameObject.AddComponent(t);
        Fill(made, depth);
        // The own components it requires (RequireComponent) are on the prefab too, their fields filled.
        foreach (MonoBehaviour required in child.GetComponents<MonoBehaviour>().Where(c => c != made && c.GetType().Assembly == type.Assembly))
            Fill(required, depth);
        return made;
    }

    // What a prefab typed GameObject holds, as the prefab would: the components that its users take from its
    // instances (GameObjectPool.Pop<T>, GetComponent<T>), by the owner's type and field; and what a part holds beside
    // its own component (the campaign tool's enemy row's dropdown, which jumps by a typed letter).
    static readonly Dictionary<string, Type[]> PrefabHolds = new Dictionary<string, Type[]>
    {
        ["MissionDetailsOrg.enemyPrefab"] = new[] { typeof(CharacterCarouselItem) },
        ["MissionDetailsOrg.rewardsPrefab"] = new[] { typeof(EquipmentThumbnailOrg) },
        ["GemsPacksOrg.storeItemPrefab"] = new[] { typeof(Button), typeof(LargeStoreIAPItemOrg) },
        ["CardPacksOrg.storeItemIAPPrefab"] = new[] { typeof(Button), typeof(LargeStoreIAPItemOrg) },
        ["CardPacksOrg.storeItemPrefab"] = new[] { typeof(LargeStoreItemOrg) },
        ["SingleItemStoreOrg.storeItemPrefab"] = new[] { typeof(LargeStoreItemOrg) },
        ["ShipmentsStoreOrg.storeItemPrefab"] = new[] { typeof(DualStoreItemOrg) },
        ["BaseStoresContainerOrg.tabPrefab"] = new[] { typeof(MonocleButtonGroupItem) },
        ["PackDetailsOrg.itemPrefab"] = new[] { typeof(StoreRewardsItemOrg) },
        ["IE_TerritoryMap.hexImagePrefab"] = new[] { typeof(PvPIslandHexOrg) },
        ["IE_TerritoryMap.hexWallButtonsPrefab"] = new[] { typeof(PvPIslandWallButtonsOrg) },
        ["CT_GroupedListEnemyEntryOrg.enemyIdDropdown"] = new[] { typeof(CT_EnemyDropdown) },
    };

    // The store panels a store container lists by store id (storePanelsPrefabs), as the scene maps the catalog's
    // stores (GameData/StoreDefinitions.json) to their panel prefabs.
    static readonly Dictionary<string, Dictionary<string, Type>> StorePanels = new Dictionary<string, Dictionary<string, Type>>
    {
        ["StoresContainerOrg"] = new Dictionary<string, Type>
        {
            ["packStore"] = typeof(CardPacksOrg), ["gemStore"] = typeof(GemsPacksOrg), ["specialItems"] = typeof(SingleItemStoreOrg),
        },
        ["ShipmentsContainerOrg"] = new Dictionary<string, Type> { ["store:shipmentsMain"] = typeof(ShipmentsStoreOrg) },
    };

    // An array or list holds as many parts as the scene lays out (Slots), else an array of components as many as
    // its class counts (a static int named ...Count), else none.
    static object Items(Component owner, Type type, string name, int depth)
    {
        Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        FieldInfo count = owner.GetType().GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(f => f.FieldType == typeof(int) && f.Name.EndsWith("Count", StringComparison.Ordinal));
        int n = Slots.TryGetValue(owner.GetType().Name + "." + name, out int slots) ? slots
            : type.IsArray && count != null && typeof(Component).IsAssignableFrom(element) ? (int)count.GetValue(null) : 0;
        Array items = Array.CreateInstance(element, Math.Max(n, 0));
        for (int i = 0; i < items.Length; i++)
        {
            object item = Placeholder(owner, element, name + i, depth);
            if (item != null) items.SetValue(item, i);
        }
        return type.IsArray ? items : Activator.CreateInstance(type, items);
    }

    // The slots a scene or prefab lays out in a list, by the owner's type and field: a sector's mission buttons
    // and their places (the hard campaign's missions start at the third), the ten equipment level cells, a card's
    // equipment slots and skills, an inbox message's reward slots, a collection card's equipment, the stars of the
    // five evolution levels, a crafting mandala's material slots, an island territory's opponent rows (its most players).
    static readonly Dictionary<string, int> Slots = new Dictionary<string, int>
    {
        ["CardMainPanelOrg.equipmentButtons"] = 6,
        ["CardMainPanelOrg.equipmentItemOrgs"] = 6,
        ["CardSkillDetailsPanelOrg.cardSkillListItems"] = 3,
        ["CardSkillUpgradePanelOrg.skillUpgradeCostItems"] = 4,
        ["InboxView.battleRewardsItems"] = 4,
        ["InboxView.characterCarouselItems"] = 4,
        ["CardEquipmentLevelOrg.levelLayoutElements"] = 10,
        ["CardEquipmentLevelOrg.levelLayoutLabels"] = 10,
        ["SectorItemOrg.missionItemOrgs"] = 6,
        ["PvP3DViewTerritoryDetailsPanel.territoryOpponentItems"] = 4,
        ["SectorItemOrg.missionsLocations"] = 6,
        ["ST_EventDetailsPanelOrg.dayToggles"] = 7,                 // a week
        ["CT_WalkCampaignView.walkingCharacterOrgs"] = 5,           // a squad (PlayerRules' maxSquadSize)
        ["SelectedPartyPanelOrg.partyOrganizers"] = 5,              // a squad
        ["IE_MainView.difficultyButtonImages"] = 3,                 // the remove button, then one per difficulty
        ["CollectionItemOrg.equipmentItemOrgs"] = 6,
        ["CollectionCardStarOrg.starImages"] = 5,
        ["MandalaCraftingPanelOrg.mandalaMaterialSlots"] = 4,
    };

    // The engine components a class's code takes with GetComponent<T>() or GetComponentInChildren<T>() from its own
    // object or the objects it is linked to (an image effect's Camera, a tile's Button, a 3D view's Canvas): found in
    // its methods' calls, as the scene's objects would hold them.
    static readonly Dictionary<Type, List<Type>> askedBy = new Dictionary<Type, List<Type>>();
    static List<Type> Asked(Type owner)
    {
        if (askedBy.TryGetValue(owner, out List<Type> found)) return found;
        found = new List<Type>();
        foreach (MethodInfo m in owner.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            byte[] il = m.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
            for (int i = 0; i + 4 < il.Length; i++)
            {
                int token = BitConverter.ToInt32(il, i + 1);
                if ((il[i] != 0x28 && il[i] != 0x6F) || (token >> 24) != 0x2B) continue;   // call/callvirt of a generic method instance
                MethodBase called;
                try { called = m.Module.ResolveMethod(token); }
                catch (ArgumentException) { continue; }   // the bytes were not an instruction's token
                Type t = called.Name == "GetComponent" || called.Name == "GetComponentInChildren" ? called.GetGenericArguments()[0] : null;
                if (t != null && t.Assembly == typeof(Component).Assembly && !t.IsAbstract && !found.Contains(t)) found.Add(t);
            }
        }
        askedBy[owner] = found;
        return found;
    }

    static Transform Child(Component owner, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        return go.transform;
    }

    // As a prefab that Resources hands out: inactive, its clones start active; one of its own for each field (a
    // path of its own, as Resources keeps what it has handed out by path).
    static int assets;
    static Transform Asset(string name)
    {
        return Resources.Load<GameObject>("HostPrefabs/" + ++assets + "/" + name).transform;
    }

    // A serialized field that the scene links to a component on the same object.
    static void Link(Component owner, string fieldName)
    {
        FieldInfo field = owner.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        field.SetValue(owner, owner.gameObject.AddComponent(field.FieldType));
    }
}
