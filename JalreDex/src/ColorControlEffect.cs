/*
 * Wraps a compiled pixel shader from the JalreDex assembly's resources as a WPF effect whose
 * inputs are dependency properties. The element's pixels reach the shader through the Input
 * sampler. Each number or point property is copied into its own shader constant register whenever
 * its value changes. The constructor loads the shader first and then pushes every property once,
 * so the shader starts with the declared defaults.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace JalreDex
{
    public class ColorControlEffect : ShaderEffect
    {
        /// <summary>
        /// Bound to sampler register s0; the shader reads its source pixels from this brush.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ColorControlEffect), 0);
        /// <summary>
        /// The three doubles start at 0 and are sent to registers c0, c1 and c2 as floats. The
        /// index given to PixelShaderConstantCallback must match the register the shader declares,
        /// or the value lands in the wrong constant.
        /// </summary>
        public static readonly DependencyProperty RedInputProperty = DependencyProperty.Register("RedInput", typeof(Double), typeof(ColorControlEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty GreenInputProperty = DependencyProperty.Register("GreenInput", typeof(Double), typeof(ColorControlEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty BlueInputProperty = DependencyProperty.Register("BlueInput", typeof(Double), typeof(ColorControlEffect), new UIPropertyMetadata(0D, PixelShaderConstantCallback(2)));
        /// <summary>
        /// A Point is sent to c3 as a pair of floats, starting at (0.5, 0.5).
        /// </summary>
        public static readonly DependencyProperty WhitePointCenterProperty = DependencyProperty.Register("WhitePointCenter", typeof(System.Windows.Point), typeof(ColorControlEffect), new UIPropertyMetadata(new System.Windows.Point(0.5D, 0.5D), PixelShaderConstantCallback(3)));
        public ColorControlEffect()
        {
            PixelShader pixelShader = new PixelShader();
            // Relative pack URI naming the compiled .ps resource inside the JalreDex assembly;
            // renaming the assembly or the file breaks the load.
            pixelShader.UriSource = new Uri("/JalreDex;component/ColorControlEffect.ps", UriKind.Relative);
            this.PixelShader = pixelShader;
            // Change callbacks fire only when a value changes, so without these calls a register
            // would stay unset until its property was first assigned. Each call copies the current
            // value, here the default, to its register.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(RedInputProperty);
            this.UpdateShaderValue(GreenInputProperty);
            this.UpdateShaderValue(BlueInputProperty);
            this.UpdateShaderValue(WhitePointCenterProperty);
        }
        public System.Windows.Media.Brush Input
        {
            get
            {
                return ((System.Windows.Media.Brush)(this.GetValue(InputProperty)));
            }
            set
            {
                this.SetValue(InputProperty, value);
            }
        }
        public double RedInput
        {
            get
            {
                return ((double)(this.GetValue(RedInputProperty)));
            }
            set
            {
                this.SetValue(RedInputProperty, value);
            }
        }
        public double GreenInput
        {
            get
            {
                return ((double)(this.GetValue(GreenInputProperty)));
            }
            set
            {
                this.SetValue(GreenInputProperty, value);
            }
        }
        public double BlueInput
        {
            get
            {
                return ((double)(this.GetValue(BlueInputProperty)));
            }
            set
            {
                this.SetValue(BlueInputProperty, value);
            }
        }
        public System.Windows.Point WhitePointCenter
        {
            get
            {
                return ((System.Windows.Point)(this.GetValue(WhitePointCenterProperty)));
            }
            set
            {
                this.SetValue(WhitePointCenterProperty, value);
            }
        }
    }
}
