// Stands in for XNA 3.1's GraphicsDevice.RenderState (the members the game sets: DepthBufferEnable,
// DepthBufferFunction, AlphaBlendEnable, CullMode). Getters read MonoGame's current state objects;
// a setter that changes a value binds a new state object, copied from the current one.
// AlphaBlendEnable = false binds BlendState.Opaque; true brings back the blend state it replaced
// (or BlendState.NonPremultiplied, XNA 3.1's usual SourceAlpha/InverseSourceAlpha).
using System;
using System.Reflection;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class RenderState
    {
        readonly GraphicsDevice device;
        BlendState blendBeforeDisable;

        internal RenderState(GraphicsDevice device) { this.device = device; }

        public bool DepthBufferEnable
        {
            get => device.DepthStencilState.DepthBufferEnable;
            set { if (value != DepthBufferEnable) device.DepthStencilState = Copy(device.DepthStencilState, s => s.DepthBufferEnable = value); }
        }

        public CompareFunction DepthBufferFunction
        {
            get => device.DepthStencilState.DepthBufferFunction;
            set { if (value != DepthBufferFunction) device.DepthStencilState = Copy(device.DepthStencilState, s => s.DepthBufferFunction = value); }
        }

        public CullMode CullMode
        {
            get => device.RasterizerState.CullMode;
            set { if (value != CullMode) device.RasterizerState = Copy(device.RasterizerState, s => s.CullMode = value); }
        }

        public bool AlphaBlendEnable
        {
            get
            {
                BlendState b = device.BlendState;
                return !(b.ColorSourceBlend == Blend.One && b.ColorDestinationBlend == Blend.Zero
                         && b.AlphaSourceBlend == Blend.One && b.AlphaDestinationBlend == Blend.Zero);
            }
            set
            {
                if (value == AlphaBlendEnable) return;
                if (value) device.BlendState = blendBeforeDisable ?? BlendState.NonPremultiplied;
                else { blendBeforeDisable = device.BlendState; device.BlendState = BlendState.Opaque; }
            }
        }

        // A new, unbound state object with every setting of the source, then the one change.
        static T Copy<T>(T source, Action<T> change) where T : GraphicsResource, new()
        {
            T copy = new T();
            foreach (PropertyInfo p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(copy, p.GetValue(source));
            change(copy);
            return copy;
        }
    }
}
