using System;
using Microsoft.Xna.Framework;

/// <summary>
/// Simulates a background scene in units where the average of width and height is 1. A master point
/// drifts and reverses each time it passes the distance whose square is _mds, while sixteen rings
/// drift and respawn on an edge once they are fully off screen. init must run before update,
/// because it sets the _w, _h and _mds bounds and places the rings. _t counts updates from a random
/// start below 1800.
/// </summary>
public class CtrxBG {
	public class Ring {
		public int f;            // frame
		public float r;          // radius
		public float x;          // position
		public float y;
		public float xd;         // delta position / frame
		public float yd;
	}

	// radius range
	public const float MIN_R = 0.0625f;
	public const float MAX_R = 0.625f;

	// positional velocity range
	public const float MIN_D = 0.00024414062f;
	public const float MAX_D = 0.0009765625f;

	public const int MAX_F = 60;

	// master circle - radius
	public const float CR = 8;

	public int _t;
	public float _x;
	public float _y;
	public float _xd;
	public float _yd;
	/// <summary>
	/// For a 1280x720 viewport, the half diagonal is sqrt(0.64² + 0.36²) ≈ 0.734 units, so d ≈
	/// 7.266 and this holds about 52.8.
	/// </summary>
	private float _mds;     // max distance squared
	public Ring[] _ring = new Ring[16];
	public float _w = 1f;    // width
	public float _h = 1f;    // height

	private System.Random _random = new System.Random();

	public CtrxBG()
	{
		for (int i = 0; i != _ring.Length; i++) {
			Ring r = new Ring();
			_ring[i] = r;
		}
		_t = _random.Next(30 * 60);
	}

	public void init(int w, int h)
	{
		// Integer division, so an odd w + h is truncated before it is used to scale.
		float me = (w + h) / 2;
		_w = w / me;
		_h = h / me;

		float d = CR - (float)Math.Sqrt(_w / 2 * (_w / 2) +
				_h / 2 * (_h / 2));
		_mds = d * d;

		_x = 2.3f;
		_y = 3.2f;
		_xd = 0.0011425781f;
		_yd = MAX_D;

		for (int i = 0; i != _ring.Length; i++)
			initRing(_ring[i]);
	}

	private void initRing(Ring ring)
	{
		ring.f = 0;
		ring.r = MIN_R + (float)_random.NextDouble()
				* (MAX_R - MIN_R);
		ring.x = (float)(_random.NextDouble()) * _w;
		ring.y = (float)(_random.NextDouble()) * _h;
		// The result lies in ±0.75 * MAX_D, then the next lines push it away from zero by MIN_D,
		// so each speed falls between MIN_D and MAX_D.
		ring.xd = -MAX_D * 3 / 4 +
				(float)_random.NextDouble() * 2 *
				(MAX_D * 3 / 4);
		ring.yd = -MAX_D * 3 / 4 +
				(float)_random.NextDouble() * 2 *
				(MAX_D * 3 / 4);
		ring.xd += ring.xd < 0 ? -MIN_D : MIN_D;
		ring.yd += ring.yd < 0 ? -MIN_D : MIN_D;
	}

	public void update()
	{
		_x += _xd;
		_y += _yd;
		// Both velocity components flip, so the point heads back along its own path.
		if (_mds < _x * _x + _y * _y) {
			_xd = -_xd;
			_yd = -_yd;
		}

		for (int i = 0; i != _ring.Length; i++) {
			Ring ring = _ring[i];
			ring.x += ring.xd;
			ring.y += ring.yd;

			// A ring respawns only once its whole radius is past an edge.
			if (ring.x < -ring.r
					|| _w + ring.r < ring.x
					|| ring.y < -ring.r
					|| _h + ring.r < ring.y) {
				initRing(ring);
				// It re-enters on the edge opposite its new direction, chosen at random between
				// the horizontal and the vertical edges.
				if (_random.NextDouble() < 0.5) {
					ring.x = ring.xd < 0 ? _w + ring.r : -ring.r;
				} else {
					ring.y = ring.yd < 0 ? _h + ring.r : -ring.r;
				}
			}
		}
		_t++;
	}
}
