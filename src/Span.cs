using System;

/// <summary>
/// The pixel spans of column 0's block on each ring of the 630x630 board picture,
/// ring 0 the innermost: y1 is the top pixel row of the block, and x1/x2 the first
/// and last pixels of each row from there down.
/// </summary>
public static class Span
{
    /// <summary>
    /// Top pixel row of each ring's block.
    /// </summary>
    public static int[] y1 = new int[CtrxEngine.BOARD_HEIGHT];

    /// <summary>
    /// First pixel of each row of each ring's block.
    /// </summary>
    public static int[][] x1 = new int[CtrxEngine.BOARD_HEIGHT][];

    /// <summary>
    /// Last pixel of each row of each ring's block.
    /// </summary>
    public static int[][] x2 = new int[CtrxEngine.BOARD_HEIGHT][];

    /// <summary>
    /// Computes the tables: the pixels whose centres lie between radius 21y and 21(y+1)
    /// from the centre (315, 315), from the horizontal up to the up-right diagonal.
    /// </summary>
    static Span()
    {
        for (int y = 0; y != CtrxEngine.BOARD_HEIGHT; ++y)
        {
            /* the block's rows reach up to the diagonal at its outer radius */
            int top = 315 - (int)Math.Ceiling(21 * (y + 1) / Math.Sqrt(2));

            y1[y] = -1;
            x1[y] = new int[315 - top];
            x2[y] = new int[315 - top];

            for (int Y = top; Y != 315; ++Y)
            {
                double dy = 315 - (Y + 0.5);
                int first = 0;
                int last = -1;

                for (int X = 315; X != 630; ++X)
                {
                    double dx = X + 0.5 - 315;
                    double r = Math.Sqrt(dx * dx + dy * dy);

                    if (dy <= dx && 21 * y <= r && r < 21 * (y + 1))
                    {
                        if (last == -1) first = X;
                        last = X;
                    }
                }

                if (y1[y] == -1 && last == -1) continue;
                if (y1[y] == -1) y1[y] = Y;

                x1[y][Y - y1[y]] = first;
                x2[y][Y - y1[y]] = last;
            }

            Array.Resize(ref x1[y], 315 - y1[y]);
            Array.Resize(ref x2[y], 315 - y1[y]);
        }
    }
}
