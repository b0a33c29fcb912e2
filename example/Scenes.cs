// Builds the game's scenes in code, as Unity would load them, with blank art: "Level_N" and "Menu".
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        /// <summary>One card prefab a face; no name contains another, as CardUI.CheckOk needs.</summary>
        public static readonly string[] Faces = { "Carrot", "Grass", "Bell", "Milk", "Wool", "Bucket" };

        /// <summary>
        /// Program.Start hands this to Engine.SceneBuilder. Engine calls it at the end of a
        /// LoadScene frame while its loading flag is up, so no Awake runs until every object and
        /// field below is set. After that, each root object is awakened.
        /// </summary>
        public static void Build(string name)
        {
            // The menu holds a single GotoPelbevex object and no camera, cards or sheep.
            if (name == "Menu")
            {
                new GameObject("GotoPelbevex").AddComponent<GotoPelbevex>();
                return;
            }
            var parts = name.Split('_');
            // Only names of the form Level_<integer> go on: "Level_1" splits into Level and 1, so
            // number is 1, while "Level_x" or "Level_1_2" builds nothing and leaves the scene
            // empty.
            if (parts.Length != 2 || parts[0] != "Level" || !int.TryParse(parts[1], out var number)) return;

            new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
            var ui = new List<GameObject>();
            // Program.Screen looks up these same three names through GameCenter.GetUI and prints
            // each one's Image colour.
            foreach (var button in new[] { "撤回", "移出", "打乱" })
            {
                ui.Add(new GameObject(button));
                ui[^1].AddComponent<Image>();
            }
            ui.Add(new GameObject("CatchPlayerCount"));
            ui[^1].AddComponent<TMP_Text>();

            var center = new GameObject("GameCenter").AddComponent<GameCenter>();
            var map = new GameObject("SpawnMap").AddComponent<SpawnMap>();
            var cardUI = new GameObject("CardUI").AddComponent<CardUI>();
            center.UI_Init = ui;
            center.PrePrefabs = new List<GameObject> { new GameObject("Clouds") };
            center.PoolTransform = new GameObject("Pool").transform;
            // PoolObjMaxCount goes through Set, which also reaches non-public fields; the fields
            // written directly here are public.
            Set(center, "PoolObjMaxCount", 10);
            center.Card_UI = cardUI;
            center.spawnmap = map;
            map.CardPool_Pre = Faces.Select(Card).ToList();
            map.Sheep = Sheep();
            // NowLevel counts from zero: Level_1 gives 0 and Level_3 gives 2.
            map.NowLevel = number - 1;
            cardUI.Card = MiniCard();
            cardUI.m_transfrom = new GameObject("Bar").transform;
            cardUI.m_transfrom.position = new Vector3(0, -3.13f, 0);
        }

        static 卡片 Card(string face)
        {
            // Cards start on layer 3, which Program.Screen reports as shown; Engine.Click's ray
            // skips only layer 2, so they can be clicked.
            var go = new GameObject(face) { layer = 3 };
            go.transform.localScale = Vector3.one * 0.38f;
            var sprite = go.AddComponent<SpriteRenderer>();
            sprite.sprite = new Sprite { name = face };
            // 1.5 times the scale: 0.57 wide, a bar slot.
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(1.5f, 1.5f, 0.1f);
            var card = go.AddComponent<卡片>();
            Set(card, "m_transform", go.transform);
            Set(card, "m_gameobject", go);
            Set(card, "Boundery", sprite);
            Set(card, "Collider", box);
            // MarkPrefab flags the object and its children and takes them out of Engine's scene
            // list, so Awaken skips them and a later scene load does not destroy them.
            Engine.MarkPrefab(go);
            return card;
        }

        static MiniCard MiniCard()
        {
            var go = new GameObject("MiniCard");
            var card = go.AddComponent<MiniCard>();
            card.M_Transfrom = go.transform;
            card.M_gameobjct = go;
            card.MyImage = go.AddComponent<Image>();
            Engine.MarkPrefab(go);
            return card;
        }

        static GameObject Sheep()
        {
            var go = new GameObject("Sheep") { layer = 6 };
            var body = go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.2f);
            var animator = go.AddComponent<Animator>();
            // Walk steps every 1/60 s, about two units a second.
            var walk = Clip("Walk", 0.5f, true);
            // Event times run from 1/60 to 30/60 s; the last equals the clip length, so
            // Animator.Tick still calls it on the frame the loop wraps.
            for (int i = 1; i <= 30; i++) walk.events.Add(new AnimationEvent { time = i / 60f, functionName = "PUBLIC_Step" });
            var eat = Clip("EatCard", 1f, false);
            // EatCard does not loop: its single event fires halfway, and the Animator then holds
            // the clip at its end.
            eat.events.Add(new AnimationEvent { time = 0.5f, functionName = "PUBLIC_EatCard" });
            // Animator.Play finds a state by these clip names; any other name leaves it playing
            // nothing.
            animator.clips.AddRange(new[] { Clip("Idle", 1f, true), walk, eat });
            var sheep = go.AddComponent<Sheep>();
            Set(sheep, "m_transform", go.transform);
            Set(sheep, "m_gameobject", go);
            Set(sheep, "MyAnimator", animator);
            // EatPos and MouthPos are children placed left of the sheep's origin, at local x -0.5
            // and -0.4.
            Set(sheep, "EatPos", Child(go, "EatPos", new Vector3(-0.5f, -0.1f, 0)));
            Set(sheep, "MouthPos", Child(go, "MouthPos", new Vector3(-0.4f, 0, 0)));
            Set(sheep, "AllChild", new List<SpriteRenderer> { body });
            sheep.Beforelocal = Vector3.one;
            Engine.MarkPrefab(go);
            return go;
        }

        static AnimationClip Clip(string name, float length, bool loop) =>
            new AnimationClip { name = name, length = length, isLooping = loop };

        static Transform Child(GameObject parent, string name, Vector3 local)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent.transform, false);
            child.localPosition = local;
            return child;
        }

        // Sets a serialized field as Unity's scene loader does, private ones included.
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
