/*
 * Exposes a compiled pixel shader, loaded from the Effect1.ps resource in the JalreDex assembly,
 * as a WPF effect with eight double parameters and two points. Input is the sampler the shader
 * reads source pixels from. Every other property is mirrored into its own constant register: kz1
 * to kz8 into c0 to c7, Center into c8 and Center2 into c9. Setting any of these properties, in
 * code or through a binding, updates its register straight away. After loading the shader, the
 * constructor pushes all of them once, so the defaults are in place before anything is drawn.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace JalreDex
{
    public class Effect1 : ShaderEffect
    {
        /// <summary>
        /// Sampler register s0; the shader's source pixels come from this brush.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(Effect1), 0);
        /// <summary>
        /// Each kz value starts at 0 and is sent as a float. The number passed to
        /// PixelShaderConstantCallback is the register index, so kz1 maps to c0 and kz8 to c7.
        /// Changing an index without changing the shader moves the value to a different constant.
        /// </summary>
        public static readonly DependencyProperty kz1Property = DependencyProperty.Register("kz1", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty kz2Property = DependencyProperty.Register("kz2", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty kz3Property = DependencyProperty.Register("kz3", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty kz4Property = DependencyProperty.Register("kz4", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(3)));
        public static readonly DependencyProperty kz5Property = DependencyProperty.Register("kz5", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(4)));
        public static readonly DependencyProperty kz6Property = DependencyProperty.Register("kz6", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(5)));
        public static readonly DependencyProperty kz7Property = DependencyProperty.Register("kz7", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(6)));
        public static readonly DependencyProperty kz8Property = DependencyProperty.Register("kz8", typeof(Double), typeof(Effect1), new UIPropertyMetadata(0D, PixelShaderConstantCallback(7)));
        /// <summary>
        /// Each point takes one register as a pair of floats. Center at c8 and Center2 at c9 come
        /// straight after the eight scalars, and both start at (0.5, 0.5).
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(System.Windows.Point), typeof(Effect1), new UIPropertyMetadata(new System.Windows.Point(0.5D, 0.5D), PixelShaderConstantCallback(8)));
        /// <summary>
        /// The field is named CenterProperty2 but registers the property as Center2, which is the
        /// name that bindings and XAML must use.
        /// </summary>
        public static readonly DependencyProperty CenterProperty2 = DependencyProperty.Register("Center2", typeof(System.Windows.Point), typeof(Effect1), new UIPropertyMetadata(new System.Windows.Point(0.5D, 0.5D), PixelShaderConstantCallback(9)));
        public Effect1()
        {
            PixelShader pixelShader = new PixelShader();
            // Relative pack URI into the JalreDex assembly's resources; the shader file must be
            // built into that assembly under this name for the load to succeed.
            pixelShader.UriSource = new Uri("/JalreDex;component/Effect1.ps", UriKind.Relative);
            this.PixelShader = pixelShader;
            // Pushes the current values to their registers. Callbacks run only on change, so
            // leaving a property out here would leave its register unset until the property is
            // first assigned.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(kz1Property);
            this.UpdateShaderValue(kz2Property);
            this.UpdateShaderValue(kz3Property);
            this.UpdateShaderValue(kz4Property);
            this.UpdateShaderValue(kz5Property);
            this.UpdateShaderValue(kz6Property);
            this.UpdateShaderValue(kz7Property);
            this.UpdateShaderValue(kz8Property);
            this.UpdateShaderValue(CenterProperty);
            this.UpdateShaderValue(CenterProperty2);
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
        public double kz1
        {
            get
            {
                return ((double)(this.GetValue(kz1Property)));
            }
            set
            {
                this.SetValue(kz1Property, value);
            }
        }
        public double kz2
        {
            get
            {
                return ((double)(this.GetValue(kz2Property)));
            }
            set
            {
                this.SetValue(kz2Property, value);
            }
        }
        public double kz3
        {
            get
            {
                return ((double)(this.GetValue(kz3Property)));
            }
            set
            {
                this.SetValue(kz3Property, value);
            }
        }
        public double kz4
        {
            get
            {
                return ((double)(this.GetValue(kz4Property)));
            }
            set
            {
                this.SetValue(kz4Property, value);
            }
        }
        public double kz5
        {
            get
            {
                return ((double)(this.GetValue(kz5Property)));
            }
            set
            {
                this.SetValue(kz5Property, value);
            }
        }
        public double kz6
        {
            get
            {
                return ((double)(this.GetValue(kz6Property)));
            }
            set
            {
                this.SetValue(kz6Property, value);
            }
        }
        public double kz7
        {
            get
            {
                return ((double)(this.GetValue(kz7Property)));
            }
            set
            {
                this.SetValue(kz7Property, value);
            }
        }
        public double kz8
        {
            get
            {
                return ((double)(this.GetValue(kz8Property)));
            }
            set
            {
                this.SetValue(kz8Property, value);
            }
        }
        /// <summary>
        /// A set goes through the dependency property system, so the new point reaches register c8
        /// through the change callback; Center2 works the same way with c9.
        /// </summary>
        public System.Windows.Point Center
        {
            get
            {
                return ((System.Windows.Point)(this.GetValue(CenterProperty)));
            }
            set
            {
                this.SetValue(CenterProperty, value);
            }
        }
        public System.Windows.Point Center2
        {
            get
            {
                return ((System.Windows.Point)(this.GetValue(CenterProperty2)));
            }
            set
            {
                this.SetValue(CenterProperty2, value);
            }
        }
    }
}
