// Stands in for XNA 3.1 GraphicsDevice members that MonoGame lacks. RenderState (see
// RenderState.cs) is set by the game. ClipPlanes, Vertices[0].SetSource, the settable
// VertexDeclaration and ResolveBackBuffer are only called by WaterWithIslands, which nothing
// creates: the clip planes and the declaration are kept values (MonoGame has no fixed-function
// clip planes, and its vertex buffer carries its declaration), stream 0's SetSource is
// SetVertexBuffer, and ResolveBackBuffer copies the back buffer's pixels into the texture.
namespace Microsoft.Xna.Framework.Graphics
{
	public class ClipPlane
	{
		public Plane Plane { get; set; }
		public bool IsEnabled { get; set; }
	}

	public class ClipPlaneCollection
	{
		ClipPlane[] planes = new ClipPlane[] { new ClipPlane() };

		public ClipPlane this[int index]
		{
			get { return planes[index]; }
		}

		public void DisableAll()
		{
			foreach (ClipPlane plane in planes)
			{
				plane.IsEnabled = false;
			}
		}
	}

	public class VertexStream
	{
		GraphicsDevice device;

		internal VertexStream(GraphicsDevice device)
		{
			this.device = device;
		}

		public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
		{
			device.SetVertexBuffer(vertexBuffer, offsetInBytes / vertexStride);
		}
	}

	public static class GraphicsDeviceExtensions
	{
		static ClipPlaneCollection clipPlanes = new ClipPlaneCollection();
		static VertexDeclaration vertexDeclaration;

		extension(GraphicsDevice device)
		{
			public RenderState RenderState
			{
				get { return new RenderState(device); }
			}

			public ClipPlaneCollection ClipPlanes
			{
				get { return clipPlanes; }
			}

			public VertexStream[] Vertices
			{
				get { return new VertexStream[] { new VertexStream(device) }; }
			}

			public VertexDeclaration VertexDeclaration
			{
				get { return vertexDeclaration; }
				set { vertexDeclaration = value; }
			}

			public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
			{
				Color[] pixels = new Color[resolveTarget.Width * resolveTarget.Height];
				device.GetBackBufferData(pixels);
				resolveTarget.SetData(pixels);
			}
		}
	}
}
