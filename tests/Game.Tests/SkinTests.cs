/*
 * Checks how penguin skins are applied, saved and loaded back, driven through dummies and the skin
 * event. Wardrobe builds two penguins, Bread (id 0) and Fred (id 1), each with a SkinController
 * writing to that penguin's own material. SkinId reads that material's _SkinId float back.
 * Interact presses the Interact action for one penguin. Each test calls Boot first, then builds
 * its dummies, and only then calls Wardrobe, which activates everything in one step.
 */
using FMODUnity;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Skins: the penguins' skin controllers, the skin and rope dummies.</summary>
    public class SkinTests : EngineTest
    {
        /// <summary>
        /// Added to every skin index before it reaches _SkinId. So a Fish dummy (skin 3) reads back
        /// as 13, and no skin (-1) reads back as 9.
        /// </summary>
        const int Offset = 10;
        /// <summary>
        /// One material per penguin, indexed by penguin id; SkinId reads the skin back from these
        /// shared materials.
        /// </summary>
        readonly Material[] _materials = { RenderingHost.NewMaterial("Bread"), RenderingHost.NewMaterial("Fred") };
        readonly Transform[] _penguins = new Transform[2];

        /// <summary>A booted wardrobe: the given dummies and both penguins (Bread, Fred), all at the origin.</summary>
        void Wardrobe(params GameObject[] dummies)
        {
            // Unlocks the three skins the dummies in these tests use, before anything is
            // activated.
            CollectablesManager.Instance.UnlockMultiplayerSkin(Skins.Fish | Skins.Box | Skins.Robot, false);
            // Dummy returns its object with fields set but not activated; activating it here lets
            // it start in the same Step as the penguins.
            foreach (GameObject dummy in dummies) dummy.SetActive(true);
            Penguin(0, "Bread");
            Penguin(1, "Fred");
            Loop.Step();
        }

        /// <summary>
        /// Builds penguin id with what SkinController reaches: the actions controller (one
        /// PenguinAction), the input controller and a child Skin object holding the offset. The
        /// object is activated last, after every field is set.
        /// </summary>
        void Penguin(int id, string name)
        {
            GameObject go = Build(name);
            _penguins[id] = go.transform;
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<PlayMakerFSM>();
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sharedMaterial = _materials[id];
            var actions = Add<PenguinActionsController>(go, ("_actions", new[] { new PenguinAction() }),
                ("_spriteRenderer", renderer), ("_animator", go.AddComponent<Animator>()));
            Add<PenguinInputController>(go, ("_penguinID", id), ("_penguin", actions));
            Add<SkinController>(Build("Skin", go), ("_penguinID", id), ("_spriteRenderer", renderer),
                ("_actionsController", actions), ("_offset", Offset), ("_skins", new Texture2D[0]), ("_hands", new Texture2D[0]));
            go.SetActive(true);
        }

        /// <summary>
        /// Builds an unactivated dummy of type T for skin, with a 2-unit range and two outfit
        /// children. In these tests, slot 0 belongs to penguin 0 and slot 1 to penguin 1.
        /// </summary>
        static GameObject Dummy<T>(string name, Skins skin) where T : Manikin
        {
            GameObject go = Build(name);
            Add<T>(go, ("_skin", skin), ("_range", 2f), ("_equipSkinSound", go.AddComponent<StudioEventEmitter>()),
                ("_removeSkinSound", go.AddComponent<StudioEventEmitter>()),
                ("_skinSprite", new[] { Build("Outfit0", go).AddComponent<SpriteRenderer>(), Build("Outfit1", go).AddComponent<SpriteRenderer>() }));
            return go;
        }

        /// <summary>
        /// Holds Interact for one step, then releases it for another, so each call is one press.
        /// </summary>
        static void Interact(int penguin)
        {
            RewiredHost.SetAction(penguin, "Interact", 1);
            Loop.Step();
            RewiredHost.SetAction(penguin, "Interact", 0);
            Loop.Step();
        }

        /// <summary>
        /// Null while the controller has never written _SkinId to that penguin's material.
        /// </summary>
        float? SkinId(int penguin) => RenderingHost.GetFloat(_materials[penguin], "_SkinId");
        static bool Shown(GameObject dummy, int slot) => dummy.transform.GetChild(slot).GetComponent<SpriteRenderer>().enabled;

        [Fact]
        public void EquippingASkinSetsTheLayerWithAFlashAndSavesIt()
        {
            Boot();
            Wardrobe(Dummy<SkinManikin>("Dummy", Skins.Fish));
            // Raises the equip event directly with skin 4 for penguin 0. The layer becomes 14, the
            // flash is gone after half a second, Fred's material is untouched, and the skin is
            // saved under Bread's name.
            SkinManikin.OnEquipSkin.Invoke(4, 0);

            Assert.Equal(4 + Offset, SkinId(0));
            Assert.True(RenderingHost.GetFloat(_materials[0], "_WhiteFlash") > 0f);
            Assert.Null(SkinId(1));
            Loop.Seconds(0.5f);
            Assert.Equal(0f, RenderingHost.GetFloat(_materials[0], "_WhiteFlash"));
            SaveSystem.SaveGame();
            Assert.Equal(4, SaveSystem.LoadData<int>("Bread_skinSelected"));
        }

        [Fact]
        public void ADummyDressesThePenguinThatInteractsAndTakesTheOutfitBack()
        {
            Boot();
            GameObject dummy = Dummy<SkinManikin>("Dummy", Skins.Fish);
            Wardrobe(dummy);

            // Penguins and dummy all sit at the origin, inside the 2-unit range. Fish gives skin
            // 3, so the layer reads 13 and outfit slot 0 hides.
            Interact(0);
            Assert.Equal(3 + Offset, SkinId(0));
            Assert.False(Shown(dummy, 0));
            SaveSystem.SaveGame();
            Assert.True(SaveSystem.LoadData<bool>("Dummy_SkinEquiped"));

            // A second press takes the outfit back: -1 + Offset = 9, and the outfit sprite shows
            // again.
            Interact(0);
            Assert.Equal(-1 + Offset, SkinId(0));
            Assert.True(Shown(dummy, 0));
        }

        [Fact]
        public void ASinglePlayerDummyDressesBothPenguins()
        {
            Boot();
            GameObject dummy = Dummy<SinglePlayerManikin>("Dummy", Skins.Fish);
            Wardrobe(dummy);

            // One press from penguin 0 dresses both penguins and hides both outfit slots.
            Interact(0);
            Assert.Equal(new float?[] { 3 + Offset, 3 + Offset }, new[] { SkinId(0), SkinId(1) });
            Assert.False(Shown(dummy, 0) || Shown(dummy, 1));
        }

        [Fact]
        public void EquipAndUnequipAreBroadcastToTheOtherDummies()
        {
            Boot();
            GameObject fish = Dummy<SkinManikin>("Fish", Skins.Fish), box = Dummy<SkinManikin>("Box", Skins.Box);
            // At x = 10 the Box dummy is beyond the 2-unit range of the origin, so the first press
            // only reaches Fish.
            box.transform.position = new Vector3(10, 0, 0);
            Wardrobe(fish, box);
            Interact(0);

            // Equipping Box (skin 4) broadcasts an unequip to Fish, whose outfit shows again. The
            // next press removes Box as well.
            _penguins[0].position = box.transform.position;
            Interact(0);
            Assert.True(Shown(fish, 0));
            Assert.False(Shown(box, 0));
            Assert.Equal(4 + Offset, SkinId(0));

            Interact(0);
            Assert.True(Shown(box, 0));
            Assert.Equal(-1 + Offset, SkinId(0));
        }

        [Fact]
        public void TheDummyKeepsEachPenguinsSlotThroughASave()
        {
            Boot();
            GameObject dummy = Dummy<SkinManikin>("Dummy", Skins.Fish);
            Wardrobe(dummy);
            Interact(0);

            // Only penguin 0 took the outfit, so after save and reload slot 0 stays hidden and
            // slot 1 shown.
            SaveSystem.SaveGame();
            SaveSystem.LoadGame();
            Assert.False(Shown(dummy, 0));
            Assert.True(Shown(dummy, 1));
        }

        [Theory]
        [InlineData(true, 4)]
        [InlineData(false, -1)]
        public void TheSavedSkinIsLoadedBackAndAMissingOneIsNone(bool saved, int skin)
        {
            Boot();
            // With saved false the 4 goes under another key, so Bread loads -1, giving 9. With
            // true it loads 4, giving 14.
            SaveSystem.SaveData(saved ? "Bread_skinSelected" : "Other", 4);
            Wardrobe();
            SaveSystem.LoadGame();
            Assert.Equal(skin + Offset, SkinId(0));
        }

        [Fact]
        public void ARopeDummyDressesTheRopeOfBothPenguins()
        {
            Boot();
            GameObject dummy = Dummy<RopeSkinManikin>("Rope", Skins.Fish);
            // Indexed by skin: Fish at 3 and Box at 4, the same indices the layer uses.
            Material[] ropes = { null, null, null, RenderingHost.NewMaterial("Fish"), RenderingHost.NewMaterial("Box") };
            var line = Build("Line").AddComponent<LineRenderer>();
            Add<RopeSkinController>(line.gameObject, ("_rope", line), ("_ropeSkins", ropes), ("_defaultMaterial", RenderingHost.NewMaterial("Plain"))).gameObject.SetActive(true);
            Wardrobe(dummy);

            // Penguin 1 presses, yet both slots hide, since one rope serves both penguins.
            Interact(1);
            Assert.Same(ropes[3], line.sharedMaterial);
            Assert.False(Shown(dummy, 0) || Shown(dummy, 1));
            SaveSystem.SaveGame();
            Assert.True(SaveSystem.LoadData<bool>("Rope_RopeSkinEnabled"));

            // A dummy activated after the wardrobe has started, placed away from the first. The
            // Step lets it start before penguin 0 uses it, and switching to Box shows both of the
            // first dummy's slots again.
            GameObject late = Dummy<RopeSkinManikin>("Late", Skins.Box);
            late.transform.position = _penguins[0].position = new Vector3(10, 0, 0);
            late.SetActive(true);
            Loop.Step();
            Interact(0);
            Assert.Same(ropes[4], line.sharedMaterial);
            Assert.True(Shown(dummy, 0) && Shown(dummy, 1));

            // Removing Box leaves the rope with the default material.
            Interact(0);
            Assert.Equal("Plain", line.sharedMaterial.name);
        }

        [Fact]
        public void AGuestTakesTheSkinFromTheHostNotFromItsSave()
        {
            Boot();
            // Bread's save holds skin 4, but as an online client the client load leaves the layer
            // at -1 + Offset.
            SaveSystem.SaveData("Bread_skinSelected", 4);
            Unity.Netcode.NetworkManager.Singleton.StartClient();
            PlayerManager.Instance.IsOnline.Value = true;
            Wardrobe();
            SaveSystem.LoadClientGame();
            Assert.Equal(-1 + Offset, SkinId(0));
        }
    }
}
