/*
 * Draws the animated backdrop behind the menu and game screens. loadContent sizes the CtrxBG
 * simulation to the viewport. update advances the simulation each frame and turns its _t counter
 * into a background hue and the opposite foreground hue, which HueBG and HueFG expose. draw
 * renders a rotating, tinted block layer and then white rings read from the simulation, all with
 * additive blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


public class BackgroundScreen : Screen
{
    private CtrxBG      _bg = new CtrxBG();
    private Color       _hueBG = new Color(   0,   0,   0 );
    private Color       _hueFG = new Color(   1,   1,   1 );
    private Texture2D   _texRing;
    public Texture2D   _texBlocks;
    public Texture2D   _texBtnA;
    public Texture2D   _texBtnB;
    public Texture2D   _texBtnX;
    public Color HueBG { get { return _hueBG; } }
    public Color HueFG { get { return _hueFG; } }
    /// <summary>
    /// Converts a hue in degrees (0 to under 360) and saturation and value in 0..1 into RGB by
    /// splitting the wheel into six 60-degree sectors; e.g. h=90, s=1, v=1 gives sector 1 with
    /// q=0.5, so Color(0.5, 1, 0). Zero saturation returns grey.
    /// </summary>
    public static Color convertHSVtoRGB( float h, float s, float v )
    {
        if (s == 0) return new Color(v, v, v);
        h /= 60;
        int f = (int)Math.Floor(h);
        float p = v * (1 - s),
              q = v * (1 - s * (h - f)),
              t = v * (1 - s * (1 - (h - f)));
        switch (f)
        {
            case 0:
                return new Color(v, t, p);
            case 1:
                return new Color(q, v, p);
            case 2:
                return new Color(p, v, t);
            case 3:
                return new Color(p, q, v);
            case 4:
                return new Color(t, p, v);
            default:
                return new Color(v, p, q);
        }
    }
    public override void loadContent()
    {
        var vp = Manager.GraphicsDevice.Viewport;
        _bg.init(vp.Width, vp.Height);
        _texRing    = Manager.Game.Content.Load<Texture2D>("Textures/ring");
        _texBlocks  = Manager.Game.Content.Load<Texture2D>("Textures/blocks_2");
        _texBtnA    = Manager.Game.Content.Load<Texture2D>("Textures/btn_a");
        _texBtnB    = Manager.Game.Content.Load<Texture2D>("Textures/btn_b");
        _texBtnX    = Manager.Game.Content.Load<Texture2D>("Textures/btn_x");
    }
    public override void unloadContent()
    {
    }
    public override void update(float transition)
    {
        _bg.update();
        // Hue turns 0.2 degrees per unit of _t and wraps at 360, and the foreground takes the
        // opposite side of the wheel; e.g. _t=1000 gives 200 and 20.
        var hueBG = (0.2f * _bg._t % 360);
        _hueBG = convertHSVtoRGB(hueBG, 1, 1);
        _hueFG = convertHSVtoRGB((hueBG + 180) % 360, 1, 1);
    }
    public override void draw( float transition )
    {
        var fp  = new Vector2( 640, 360 );
        var fph = new Vector2( _texRing.Width / 2, _texRing.Height / 2 );
        var pos = new Vector2();
        Manager.GraphicsDevice.Clear(Color.Black);
        var sb = Manager.SpriteBatch;
        sb.Begin(SpriteSortMode.Deferred, BlendState.Additive);
        {
            // Origin on the block texture, at 39.375 texels per unit offset by 8 units with y
            // flipped; e.g. _x=0, _y=0 gives (315, 315).
            var x   = 39.375f * (8 + _bg._x);
            var y   = 39.375f * (8 - _bg._y);
            var w   = _bg._w;
            var h   = _bg._h;
            var size    = 2.0317461f;
            // Uses the same 0.2-degree rate as the hue in update, converted to radians, so
            // rotation and colour cycle together.
            var angle   = (0.2f * _bg._t) * MathHelper.Pi / 180;
            pos.X       = x;
            pos.Y       = y;
            sb.Draw(_texBlocks, fp, null, _hueBG, angle, pos, size * (16f / w), SpriteEffects.None, 0);
        }
        // Maps simulation width _w onto the 1280-pixel screen width set in Game. Each ring's scale
        // makes the texture 2*r*R pixels wide, centred on (x, y) through fph; e.g. _w=16, r=2 and
        // a 256-wide texture give R=80 and scale 1.25, so 320 pixels.
        var R = 1280f / _bg._w;
        foreach ( var ring in _bg._ring )
        {
            pos.X = R * ring.x;
            pos.Y = R * ring.y;
            var size = 1280f / _texRing.Width * (2 * ring.r / _bg._w);
            sb.Draw(_texRing, pos, null, Color.White, 0, fph, size, SpriteEffects.None, 0);
        }
        sb.End();
    }
}
