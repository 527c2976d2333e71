/*
 * Extension methods on a Xamarin.Forms Grid that animate one row's absolute height by dy units
 * over roughly time milliseconds, in small awaited steps. All four share one scheme: turn the
 * duration into a step count and a per-step size, dim the grid to 95% opacity, step the height in
 * a loop with a 1 ms delay per step, then restore the saved opacity. The variants differ in what
 * else moves with the row: a second row shrinking in lockstep, the grid's HeightRequest, or a
 * ViewCell's size. Each wraps its body in an empty catch, so any exception, such as a row index
 * out of range, ends the animation without notice.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Social.Views
{
    public static class GridExt
    {
        /// <summary>
        /// A row whose height is not absolute starts from 0 rather than its current value.
        /// </summary>
        public static async Task RowResizeHeight(this Grid g, int rownum, int dy, int time)
        {
            try {
                // Dividing by 40 turns the duration into a step count; integer division makes any
                // time under 80 a single step after the clamp below.
                time = time / 40;
                double start = 0;
                if (g.RowDefinitions[rownum].Height.IsAbsolute) start = g.RowDefinitions[rownum].Height.Value;
                var i = start;
                if (time < 1)
                    time = 1;
                // Integer division: with dy = 5 and time = 400, time becomes 10 and step is 0, so
                // the next check raises it to 1 in the direction of dy.
                var step = dy / time;
                if (Math.Abs(step) < 1)
                    step = Math.Sign(dy);
                var op = g.Opacity;
                // The fade runs only when vars.powerstate is not 1, but opacity is set on the next
                // line either way, so both paths reach the same dimmed state.
                if (vars.powerstate != 1) await g.FadeTo(op * 0.95, (uint)time);
                g.Opacity = op * 0.95;
                if (Math.Sign(dy) > 0) {

                    // The step is added before the bound is checked again, so the last step can
                    // carry the counter past start + dy.
                    while (i < start + dy)
                    {
                        i += step;
                        g.RowDefinitions[rownum].Height = new GridLength(i - 1, GridUnitType.Absolute);
                        await Task.Delay(1);
                        // Large steps shrink by one per iteration until they reach 10, giving an
                        // easing-out motion; with dy = 200 and time = 400 the steps run 20 down to
                        // 11 (sum 155), then 10 each, ending with the counter at start + 205 and
                        // height start + 204.
                        if (Math.Abs(step) > 10)
                            step--;
                    }
                } else {
                    while (i > start + dy)
                    {
                        i += step;
                        // On shrinking, the written height is one unit above the counter,
                        // mirroring the growing branch, and never below zero.
                        g.RowDefinitions[rownum].Height = new GridLength(Math.Max(i + 1, 0), GridUnitType.Absolute);
                        await Task.Delay(1);
                        if (Math.Abs(step) > 10)
                            step++;
                    }
                }
                // The fade back to the saved opacity always uses a fixed 50 ms, independent of the
                // requested duration.
                if (vars.powerstate != 1) await g.FadeTo(op, 50);
                g.Opacity = op;
            } catch { }

        }
        /// <summary>
        /// Animates two rows at once, moving height from rownum2 into rownum1.
        /// </summary>
        public static async Task RowResize2(this Grid g, int rownum1, int rownum2, int dy, int time)
        {
            try {
                
                // The sign of dy is dropped, so rownum1 always grows and rownum2 always shrinks by
                // the same amounts, keeping their sum fixed until rownum2 reaches zero.
                dy = Math.Abs(dy);
                time = time / 40;
                double start = 0;
                if (g.RowDefinitions[rownum1].Height.IsAbsolute) start = g.RowDefinitions[rownum1].Height.Value;
                var i1 = start;
                // The second row's current value is read whatever its unit type, unlike the first
                // row.
                var i2 = g.RowDefinitions[rownum2].Height.Value;
                if (time < 1)
                    time = 1;
                var step = dy / time;
                if (Math.Abs(step) < 1)
                    step = Math.Sign(dy);
                var op = g.Opacity;
                if (vars.powerstate != 1) await g.FadeTo(op * 0.95, (uint)time);
                g.Opacity = op * 0.95;

                // Only the first row's progress ends the loop, so the second row can sit clamped
                // at 0 for the final iterations.
                while (i1 < start + dy)
                {
                    i1 += step;
                    i2 -= step;
                    g.RowDefinitions[rownum1].Height = new GridLength(i1, GridUnitType.Absolute);
                    g.RowDefinitions[rownum2].Height = new GridLength(Math.Max(i2, 0), GridUnitType.Absolute);

                    await Task.Delay(1);
                    if (Math.Abs(step) > 10)
                        step--;
                }
                
                if (vars.powerstate != 1) await g.FadeTo(op, 50);
                g.Opacity = op;
            } catch { }
        
        }
        /// <summary>
        /// Same stepping as RowResizeHeight, but the grid's own HeightRequest moves by each step
        /// too, so the grid's requested size follows the row.
        /// </summary>
        public static async Task RowResizeHeightWithGrid(this Grid g, int rownum, int dy, int time)
        {
            try
            {
                time = time / 40;
                double start = 0;
                if (g.RowDefinitions[rownum].Height.IsAbsolute) start = g.RowDefinitions[rownum].Height.Value;
                var i = start;
                if (time < 1)
                    time = 1;
                var step = dy / time;
                if (Math.Abs(step) < 1)
                    step = Math.Sign(dy);
                var op = g.Opacity;
                if (vars.powerstate != 1) await g.FadeTo(op * 0.95, (uint)time);
                g.Opacity = op * 0.95;
                if (Math.Sign(dy) > 0)
                {

                    while (i < start + dy)
                    {
                        i += step;
                        // HeightRequest changes by the raw step, without the one-unit offset
                        // applied to the row height, and each iteration awaits twice, doubling the
                        // step's delay.
                        g.HeightRequest += step;
                        await Task.Delay(1);
                        g.RowDefinitions[rownum].Height = new GridLength(i - 1, GridUnitType.Absolute);
                        await Task.Delay(1);
                        if (Math.Abs(step) > 10)
                            step--;
                    }
                }
                else
                {
                    while (i > start + dy)
                    {
                        i += step;
                        g.HeightRequest += step;
                        await Task.Delay(1);
                        g.RowDefinitions[rownum].Height = new GridLength(Math.Max(i + 1, 0), GridUnitType.Absolute);
                        await Task.Delay(1);
                        if (Math.Abs(step) > 10)
                            step++;
                    }
                }
                if (vars.powerstate != 1) await g.FadeTo(op, 50);
                g.Opacity = op;
            }
            catch { }

        }

        /// <summary>
        /// Same stepping as RowResizeHeight; when a ViewCell is passed, it is told to re-measure
        /// after every step so the containing list can resize the cell along with the row.
        /// </summary>
        public static async Task RowResizeHeightWithCell(this Grid g, int rownum, int dy, int time, ViewCell vc = null)
        {
            try
            {
                time = time / 40;
                double start = 0;
                if (g.RowDefinitions[rownum].Height.IsAbsolute) start = g.RowDefinitions[rownum].Height.Value;
                var i = start;
                if (time < 1)
                    time = 1;
                var step = dy / time;
                if (Math.Abs(step) < 1)
                    step = Math.Sign(dy);
                var op = g.Opacity;
                if (vars.powerstate != 1) await g.FadeTo(op * 0.95, (uint)time);
                g.Opacity = op * 0.95;
                if (Math.Sign(dy) > 0)
                {

                    while (i < start + dy)
                    {
                        i += step;
                        g.RowDefinitions[rownum].Height = new GridLength(i - 1, GridUnitType.Absolute);                        
                        await Task.Delay(1);
                        if (vc != null)
                            vc.ForceUpdateSize();
                        if (Math.Abs(step) > 10)
                            step--;
                    }
                }
                else
                {
                    while (i > start + dy)
                    {
                        i += step;
                        g.RowDefinitions[rownum].Height = new GridLength(Math.Max(i + 1, 0), GridUnitType.Absolute);
                        await Task.Delay(1);
                        if (vc != null)
                            vc.ForceUpdateSize();
                        if (Math.Abs(step) > 10)
                            step++;
                    }
                }
                if (vars.powerstate != 1) await g.FadeTo(op, 50);
                g.Opacity = op;
            }
            catch { }

        }
    }

    /// <summary>
    /// A reference type holding one int, so every holder of the same instance reads and updates one
    /// shared counter.
    /// </summary>
    public class TimerState
    {
        public int counter;
    }

}
