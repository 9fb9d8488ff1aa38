// Stands in for XNA 3.1's GraphicsDevice.RenderState: a view of MonoGame's state objects. Its
// getters read the bound state; a set binds a new state object. The game sets DepthBufferEnable
// and DepthBufferFunction before its 3D drawing; AlphaBlendEnable and CullMode are only called by
// WaterWithIslands, which nothing creates.
namespace Microsoft.Xna.Framework.Graphics
{
	public class RenderState
	{
		GraphicsDevice device;

		internal RenderState(GraphicsDevice device)
		{
			this.device = device;
		}

		public bool DepthBufferEnable
		{
			get { return device.DepthStencilState.DepthBufferEnable; }
			set { SetDepthBuffer(value, DepthBufferFunction); }
		}

		public CompareFunction DepthBufferFunction
		{
			get { return device.DepthStencilState.DepthBufferFunction; }
			set { SetDepthBuffer(DepthBufferEnable, value); }
		}

		public bool AlphaBlendEnable
		{
			get { return device.BlendState != BlendState.Opaque; }
			set { device.BlendState = value ? BlendState.NonPremultiplied : BlendState.Opaque; }
		}

		public CullMode CullMode
		{
			get { return device.RasterizerState.CullMode; }
			set
			{
				RasterizerState rasterizer = new RasterizerState();
				rasterizer.CullMode = value;
				device.RasterizerState = rasterizer;
			}
		}

		void SetDepthBuffer(bool enable, CompareFunction function)
		{
			DepthStencilState depthStencil = new DepthStencilState();
			depthStencil.DepthBufferEnable = enable;
			depthStencil.DepthBufferFunction = function;
			device.DepthStencilState = depthStencil;
		}
	}
}
