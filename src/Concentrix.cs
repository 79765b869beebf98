/*
 * Sets up the game window and hands everything else to ScreenManager. The constructor fixes a
 * 30-frame-per-second step, a 1280x720 back buffer and the starting volumes. Initialize registers
 * the ScreenManager as a component, and LoadContent builds the first screen stack. Update copies
 * IsActive into a static flag before components run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Concentrix
{
    public class Game : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager   _gdm;
        private ScreenManager           _sm;
        public GameplayScreen           _gameplayScreen;
        public const int                BOARD_X = 280;
        public const int                BOARD_Y = 70;
        public const int                PREVIEW_X = 916;
        public const int                PREVIEW_Y = 20;
        /// <summary>
        /// Static copy of IsActive, refreshed at the start of each Update.
        /// </summary>
        public static bool              _isActive = false;
        public Texture2D       _texSimple;
        public Game()
            : base()
        {
            TargetElapsedTime = TimeSpan.FromSeconds(1.0/30);
            _gdm = new GraphicsDeviceManager(this);
            _gdm.PreferredBackBufferWidth = 1280;
            _gdm.PreferredBackBufferHeight = 720;
            Components.Add( new GamerServicesComponent( this ) );
            Content.RootDirectory = "Content";
            MediaPlayer.Volume = 0.8f;
            SoundEffect.MasterVolume = 0.8f;
            // SettingsScreen stores volumes as whole levels from 0 to 10, so 0.8 becomes 8.
            SettingsScreen._volMusic = (int)(MediaPlayer.Volume*10);
            SettingsScreen._volEffects = (int)(SoundEffect.MasterVolume*10);
        }
        protected override void Initialize()
        {
            _sm = new ScreenManager(this);
            Components.Add(_sm);
            base.Initialize();
        }
        protected override void LoadContent()
        {
            _gameplayScreen = new GameplayScreen();
            // Adding with 0 frames sets the screen's Manager and runs its loadContent. Removing it
            // at once takes it off the stack but keeps it in _gameplayScreen, where the menus call
            // its sound methods and PlayModeMenuScreen adds it back.
            _sm.Add(_gameplayScreen, 0);
            _sm.Remove(_gameplayScreen, 0);
            // The order matters: the menu screens read Manager.Screens[1] as the MainMenuScreen,
            // so the background must sit at index 0 and the main menu at 1.
            _sm.Add(new BackgroundScreen(), 0);
            _sm.Add(new MainMenuScreen(), 15);
        }
        protected override void UnloadContent()
        {
        }
        protected override void Update(GameTime gameTime)
        {
            // Set before base.Update so that components updated this frame see the current value.
            _isActive = IsActive;
            base.Update(gameTime);
        }
    }
    #region Entry Point
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game game = new Game())
            {
                game.Run();
            }
        }
    }
    #endregion
}
