using UnityEngine;
using Xunit;
using Ixrito.Persistence;
using SkyWriter;
using static Tests.Menus.MenuScene;

namespace Tests.Menus
{
    public class ShopTests
    {
        static int Blocks { get { return PersistenceManager<SyncData>.Data.Blocks; } }

        static Material Skin(Renderer r)
        {
            return r.sharedMaterial;
        }

        [Fact]
        public void HangarSelectsPlanesAndBuysALockedOneWithBlocks()
        {
            Host.Reset();
            MenuScene s = Load();
            Pedestal[] pedestals = (Pedestal[])Get(s.Carousel, "_pedestal");
            GameObject buy = Child(s.Hangar, "_buyButton");
            BuyButton price = (BuyButton)Get(s.Hangar, "_buyButtonPrice");
            Transform air = ((GameObject)Get(Get(s.Carousel, "_planeSettings"), "_airSpeedBar")).transform;
            s.Manager.ShowMenu(MenuManager.MENU.SELECT_PLANE, true);
            Host.Run(1f);
            Assert.Equal("Plane001", PersistentData.PlaneModel);
            Assert.Same(((GameObject)Get(pedestals[0].GetComponentInChildren<Plane>(), "_pilotAnchor")).transform, s.Characters.GetActivePilot().parent);

            Host.Click(ButtonOf(s.Hangar, 1));
            Host.Run(1f);
            Assert.Equal(120f, s.Carousel.Angle, 3);
            Assert.True(buy.activeSelf);
            Assert.Equal("150", ((TextMesh)Get(price, "_priceText")).text);
            Assert.Equal(2f / 3.1f * 0.7f, air.localScale.x, 4);
            Assert.Equal("Plane001", PersistentData.PlaneModel);

            Host.Click(ButtonOf(s.Hangar, 0));
            Host.Run(1f);
            Host.Click(ButtonOf(s.Hangar, 0));
            Host.Run(1f);
            Assert.Equal("300", ((TextMesh)Get(price, "_priceText")).text);
            SpriteRenderer priceBack = (SpriteRenderer)Get(price, "_background");
            Assert.Equal(price.NotEnoughColor, priceBack.color);
            Host.Click(buy);
            Host.Frame();
            Assert.True(buy.activeSelf);

            int bought = 0;
            s.Manager.OnPlaneBought += () => bought++;
            PersistenceManager<SyncData>.AddBlocks(275);
            Assert.Equal(price.EnoughColor, priceBack.color);
            Host.Click(buy);
            Host.Frame();
            Assert.Equal((1, 0), (bought, Blocks));
            Assert.False(buy.activeSelf);
            Assert.Equal("Plane003", PersistentData.PlaneModel);
            Assert.Equal("PaintJob003", PersistenceManager<SyncData>.Data.GetSkin("Plane003"));
            Assert.False(PersistenceManager<SyncData>.Data.Items.IsItemLocked("PaintJob003"));
            Plane plane = pedestals[2].GetComponentInChildren<Plane>();
            Assert.Equal("PaintJob003", Skin(((Renderer[])Get(plane, "_renderers"))[0]).name);
            Assert.Same(((GameObject)Get(plane, "_pilotAnchor")).transform, s.Characters.GetActivePilot().parent);
        }

        [Fact]
        public void CarouselFollowsADragAndSnapsToTheNearestPedestal()
        {
            Host.Reset();
            MenuScene s = Load();
            s.Manager.ShowMenu(MenuManager.MENU.SELECT_PLANE, true);
            Host.Run(0.5f);
            Host.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 4f, 0), true);
            Host.Frame();
            Host.SetMouse(new Vector3(Screen.width / 2f - Screen.width * 0.3f, Screen.height / 4f, 0), true);
            Host.Frame();
            Assert.Equal(150f, s.Carousel.Angle, 3);
            Host.SetMouse(new Vector3(0, Screen.height / 4f, 0), false);
            Host.Run(1f);
            Assert.Equal(120f, s.Carousel.Angle, 3);
            Assert.True(s.Hangar.SelectedPlaneIsLocked());
        }

        [Fact]
        public void CharacterShopTriesOnBuysAndPutsSavedOutfitsBack()
        {
            Host.Reset();
            MenuScene s = Load();
            int back = 0;
            s.Manager.OnBack += () => back++;
            Pilot pilot = s.Characters.GetActivePilot().GetComponent<Pilot>();
            Renderer look = (Renderer)Get(pilot, "_renderer");
            GameObject buy = Child(s.Characters, "_buyButton");
            s.Manager.ShowMenu(MenuManager.MENU.CHARACTER_MENU, true);
            Host.Frame();
            Assert.True(ButtonOf(s.Characters, 2).activeSelf);
            Assert.False(ButtonOf(s.Characters, 1).activeSelf);
            Assert.Equal("Outfit001", Skin(look).name);

            Host.Click(ButtonOf(s.Characters, 2));
            Host.Frame();
            Assert.Equal("Outfit003", Skin(look).name);
            Assert.True(buy.activeSelf);
            Host.Click(Child(s.Characters, "_backButton"));
            Host.Frame();
            Assert.Equal(1, back);
            Assert.Equal("Outfit001", Skin(look).name);
            Assert.Equal("Pilot001", PersistentData.SelectedPilot);

            PersistenceManager<SyncData>.AddBlocks(25);
            Host.Click(ButtonOf(s.Characters, 2));
            Host.Frame();
            Host.Click(buy);
            Host.Frame();
            Host.Frame();
            Assert.Equal(0, Blocks);
            Assert.False(buy.activeSelf);
            Assert.Equal("Outfit003", PersistenceManager<SyncData>.Data.GetOutfit("Pilot001"));
            Assert.Equal("Outfit003", Skin(look).name);
        }

        [Fact]
        public void PaintShopPreviewsBuysAndSavesSkinsOfTheSelectedPlane()
        {
            Host.Reset();
            MenuScene s = Load();
            Renderer look = ((Renderer[])Get(((Pedestal[])Get(s.Carousel, "_pedestal"))[0].GetComponentInChildren<Plane>(), "_renderers"))[0];
            Transform door = ((Transform[])Get(Get(s.Door, "Left"), "_doors"))[0];
            GameObject buy = Child(s.Paint, "_buyButton");
            s.Manager.ShowMenu(MenuManager.MENU.SELECT_PLANE, true);
            s.Manager.ShowMenu(MenuManager.MENU.PAINTJOB_MENU, true);
            Host.Run(0.5f);
            Assert.NotEqual(0f, door.localPosition.z);

            // A door set of one segment opens too, with no next segment to travel to.
            HangarDoor single = new GameObject("single").AddComponent<HangarDoor>();
            System.Type doors = typeof(HangarDoor).GetNestedType("Doors", System.Reflection.BindingFlags.NonPublic);
            foreach (string side in new[] { "Left", "Right" })
            {
                SkyWriterHost.Build.Set(single, side, SkyWriterHost.Build.Set(System.Activator.CreateInstance(doors, true), "_doors", new[] { new GameObject(side).transform }));
            }
            single.OpenDoor();
            Host.Run(0.2f);
            Assert.Equal("OPEN", Get(single, "_state").ToString());

            Host.Click(ButtonOf(s.Paint, 2));
            Host.Frame();
            Host.Frame();
            Assert.Equal("PaintJob003", Skin(look).name);
            Assert.True(buy.activeSelf);
            Assert.Equal("PaintJob001", PersistenceManager<SyncData>.Data.GetSkin("Plane001"));

            PersistenceManager<SyncData>.AddBlocks(15);
            Host.Click(ButtonOf(s.Paint, 1));
            Host.Frame();
            Host.Frame();
            Host.Click(buy);
            Host.Frame();
            Assert.Equal(0, Blocks);
            Assert.False(buy.activeSelf);
            Assert.Equal("PaintJob002", PersistenceManager<SyncData>.Data.GetSkin("Plane001"));

            Host.Click(ButtonOf(s.Paint, 0));
            Host.Frame();
            Host.Frame();
            Assert.Equal("PaintJob001", PersistenceManager<SyncData>.Data.GetSkin("Plane001"));
            s.Manager.ShowMenu(MenuManager.MENU.PAINTJOB_MENU, false);
            Host.Run(1f);
            Assert.Equal(0f, door.localPosition.z);
            Assert.Equal("PaintJob001", Skin(look).name);
        }

        [Fact]
        public void TrailShopPreviewsBuysAndSelectsTrails()
        {
            Host.Reset();
            MenuScene s = Load();
            TrailMenu trails = (TrailMenu)Get(s.Manager, "_trailSelectUI");
            int bought = 0, chosen = 0, back = 0;
            trails.OnBought += () => bought++;
            trails.OnSelected += () => chosen++;
            s.Manager.OnBack += () => back++;
            var preview = (Ixrito.Graphics.MegaTrailRenderer)Get(Get(trails, "_preview"), "_trailRenderer");
            GameObject buy = Child(trails, "_buyButton");
            s.Manager.ShowMenu(MenuManager.MENU.TRAIL_MENU, true);
            Host.Frame();

            Host.Click(ButtonOf(trails, 1));
            Host.Frame();
            Assert.Equal(Color.red, preview.Col);
            Host.Run(0.5f);
            Assert.True(((System.Collections.ICollection)Get(preview, "_points")).Count > 2);
            Assert.True(buy.activeSelf);
            Assert.Equal("Smoke001", PersistentData.Trail);
            PersistenceManager<SyncData>.AddBlocks(25);
            Host.Click(buy);
            Host.Frame();
            Assert.Equal((1, 0, "Smoke002"), (bought, Blocks, PersistentData.Trail));

            Host.Click(ButtonOf(trails, 0));
            Host.Frame();
            Assert.Equal((1, "Smoke001", Color.white), (chosen, PersistentData.Trail, preview.Col));
            Host.Click(Child(trails, "_backButton"));
            Host.Frame();
            Assert.Equal(1, back);
        }

        [Fact]
        public void FreeFormMenuPreviewsBuysAndSelectsBackgrounds()
        {
            Host.Reset();
            MenuScene s = Load();
            int changed = -1, selected = 0;
            s.Manager.OnBackgroundChanged += id => changed = id;
            s.Manager.OnSelectBackground += () => selected++;
            s.Manager.OnBuyBackground += () => { };
            GameObject buy = Child(s.FreeForm, "_buyButton");
            SpriteRenderer preview = (SpriteRenderer)Get(s.FreeForm, "_previewSelect");
            s.Manager.ShowMenu(MenuManager.MENU.FREE_FORM_MENU, true);
            Host.Frame();
            ShopButton locked = ButtonOf(s.FreeForm, 1).GetComponent<ShopButton>();
            Assert.True(Child(locked, "_currencySymbol").activeSelf);
            Assert.False(Child(ButtonOf(s.FreeForm, 0).GetComponent<ShopButton>(), "_currencySymbol").activeSelf);

            Host.Click(ButtonOf(s.FreeForm, 1));
            Assert.Equal(1, changed);
            s.Manager.SetSelectedBackground(1);
            Assert.Equal("background_02", preview.sprite.name);
            Assert.True(buy.activeSelf);
            Assert.Equal("BCK_001", LocalData.SelectedBackground);

            PersistenceManager<SyncData>.AddBlocks(5);
            s.Manager.BuyBackground(1);
            Host.Frame();
            Assert.Equal((0, "BCK_002"), (Blocks, LocalData.SelectedBackground));
            Assert.False(buy.activeSelf);
            Assert.False(Child(locked, "_currencySymbol").activeSelf);

            s.Manager.SetSelectedBackground(0);
            Host.Click(Child(s.FreeForm, "_selectButton"));
            Assert.Equal((1, "BCK_001"), (selected, LocalData.SelectedBackground));
        }
    }
}
