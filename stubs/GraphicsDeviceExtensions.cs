// Stands in for XNA 3.1 GraphicsDevice members that MonoGame lacks: RenderState (see RenderState.cs),
// ClipPlanes (kept only: MonoGame has no fixed-function clip planes), Vertices[n].SetSource (stream 0
// is MonoGame's SetVertexBuffer), a settable VertexDeclaration (kept only: in MonoGame the vertex
// buffer carries its declaration) and ResolveBackBuffer (copies the back buffer's pixels into the
// texture). Per-device values live in a ConditionalWeakTable.
using System;
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public sealed class ClipPlane
    {
        public Plane Plane { get; set; }
        public bool IsEnabled { get; set; }
    }

    public sealed class ClipPlaneCollection
    {
        readonly ClipPlane[] planes = { new(), new(), new(), new(), new(), new() };
        public ClipPlane this[int index] => planes[index];
        public void DisableAll() { foreach (ClipPlane p in planes) p.IsEnabled = false; }
    }

    public readonly struct VertexStream
    {
        readonly GraphicsDevice device;
        readonly int index;
        internal VertexStream(GraphicsDevice device, int index) { this.device = device; this.index = index; }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            if (index != 0) throw new NotSupportedException("only vertex stream 0 is stood in for");
            device.SetVertexBuffer(vertexBuffer, offsetInBytes / vertexStride);
        }
    }

    public sealed class VertexStreamCollection
    {
        readonly GraphicsDevice device;
        internal VertexStreamCollection(GraphicsDevice device) { this.device = device; }
        public VertexStream this[int index] => new VertexStream(device, index);
    }

    public static class GraphicsDeviceExtensions
    {
        sealed class DeviceExtras
        {
            public RenderState RenderState;
            public readonly ClipPlaneCollection ClipPlanes = new();
            public VertexStreamCollection Vertices;
            public VertexDeclaration VertexDeclaration;
        }

        static readonly ConditionalWeakTable<GraphicsDevice, DeviceExtras> extras = new();

        static DeviceExtras Of(GraphicsDevice device) => extras.GetValue(device, d => new DeviceExtras
        {
            RenderState = new RenderState(d),
            Vertices = new VertexStreamCollection(d),
        });

        extension(GraphicsDevice device)
        {
            public RenderState RenderState => Of(device).RenderState;
            public ClipPlaneCollection ClipPlanes => Of(device).ClipPlanes;
            public VertexStreamCollection Vertices => Of(device).Vertices;

            public VertexDeclaration VertexDeclaration
            {
                get => Of(device).VertexDeclaration;
                set => Of(device).VertexDeclaration = value;
            }

            public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
            {
                int w = Math.Min(resolveTarget.Width, device.PresentationParameters.BackBufferWidth);
                int h = Math.Min(resolveTarget.Height, device.PresentationParameters.BackBufferHeight);
                Rectangle rect = new Rectangle(0, 0, w, h);
                Color[] pixels = new Color[w * h];
                device.GetBackBufferData(rect, pixels, 0, pixels.Length);
                resolveTarget.SetData(0, rect, pixels, 0, pixels.Length);
            }
        }
    }
}
