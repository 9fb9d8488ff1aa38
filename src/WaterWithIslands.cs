/*
 * Renders a heightmap terrain with reflective, animated water, seen from a fixed camera above the
 * origin. LoadContent must run before Draw, because SimpleTerrain.Reset loads the heightmap,
 * builds the grid, uploads the vertex and index buffers, loads the shader and textures, and stores
 * the device. Each Draw first renders the terrain mirrored about the water plane and clipped to
 * it, then copies that image into reflectionMap. It then clears the screen and draws the terrain
 * and the water, which samples that reflection. SimpleTerrainVertex defines the 32-byte vertex
 * layout that both passes share.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Missile_Escape___x86
{
    class WaterWithIslands
    {
        /// <summary>
        /// The camera sits 300 units above the origin and looks down at it. Looking straight down
        /// the Y axis with Vector3.Up would make the look direction parallel to the up vector, and
        /// the 0.01 Z offset keeps them apart.
        /// </summary>
        static Vector3 campos = new Vector3(0f, 300f, 0.01f);
        static Vector3 lookAt = Vector3.Zero;
        static Vector3 lightDir = new Vector3(-2f, -1f, 0f);
        static Matrix view = Matrix.CreateLookAt(campos, lookAt, Vector3.Up);
        /// <summary>
        /// Identity world matrix used by every terrain and water pass.
        /// </summary>
        static Matrix offset = Matrix.Identity;

        Vector2 screenSize;

        SimpleTerrain terrain;

        public WaterWithIslands(Vector2 screenSize)
        {
            this.screenSize = screenSize;


            this.terrain = new SimpleTerrain();
        }

        public void LoadContent(ContentManager cm, GraphicsDevice gd)
        {
            terrain.Reset(gd, cm, "water2/");
        }

        public void Draw(GameTime gameTime, GraphicsDevice gd)
        {
            PrepareForDrawing(gd);

            // Water time runs at half the game clock, so after 10 s of play the shader receives 5.
            float time = (float)(gameTime.TotalGameTime.TotalSeconds * 0.5);

            // Projection matrix:
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.PiOver4,
                screenSize.X / screenSize.Y, 
                10,     // the near is expressed in meters
                350);   // the far plane is 350 meters away
            // save some performance by not rendering what is not visible

            terrain.PrepareReflection(offset, view, projection, lightDir);

            gd.Clear(Color.CornflowerBlue);

            terrain.Draw(offset, view, projection, lightDir);
            terrain.DrawWater(offset, view, projection, time, campos, lightDir);

        }

        void PrepareForDrawing(GraphicsDevice gd)
        {
            // Disables alpha blending and enables depth testing with LessEqual before the terrain
            // and water passes.
            gd.RenderState.AlphaBlendEnable = false;
            gd.RenderState.DepthBufferEnable = true;
            gd.RenderState.DepthBufferFunction = CompareFunction.LessEqual;
        }

        public class SimpleTerrain
        {
            VertexBuffer vb;
            IndexBuffer ib;
            SimpleTerrainVertex[] localVertexData;
            short[] localIndexData;
            VertexDeclaration declaration;

            Effect terrainShader;

            Texture2D heightMap;
            // texture blending
            Texture2D detailMap1;
            Texture2D detailMap2;
            Texture2D detailMap3;
            Texture2D detailMap4;

            // water
            Texture2D waveMap;  // i.e. the normal map
            // reflection
            ResolveTexture2D reflectionMap;

            int[] heightData;

            GraphicsDevice device;

            /// <summary>
            /// Grid extent in world units. The grid is centred on the origin, so X spans -220 to
            /// 220 and Z spans -128 to 128.
            /// </summary>
            float sizeX = 440f;
            float sizeZ = 256f;

            /// <summary>
            /// 128 × 128 = 16384 vertices. The largest index, 16383, fits in the short index
            /// buffer, whose limit is 32767.
            /// </summary>
            int vertexCountX = 128;
            int vertexCountZ = 128;

            /// <summary>
            /// UV grows by 0.125 per vertex, reaching 15.875 at vertex 127, so the detail textures
            /// repeat about 16 times across the grid.
            /// </summary>
            float tileFactor = 0.125f;      // we have a 1024x1024 texture on a 128x128 terrain

            /// <summary>
            /// Start at the opposite extremes so the first vertex sets both. Draw then passes them
            /// to the shader.
            /// </summary>
            float maxHeight = float.MinValue;
            float minHeight = float.MaxValue;

            void CreateGrid()
            {
                int numberOfVertices = vertexCountX * vertexCountZ;
                localVertexData = new SimpleTerrainVertex[numberOfVertices];

                float startX = -sizeX / 2.0f;
                float startZ = -sizeZ / 2.0f;
                float offsetX = sizeX / (vertexCountX - 1);
                float offsetZ = sizeZ / (vertexCountZ - 1);

                for (int x = 0; x < vertexCountX; x++)
                {
                    for (int z = 0; z < vertexCountZ; z++)
                    {
                        // Vertices are stored x-major: +1 is the next z in the same column, and
                        // +vertexCountZ is the same z in the next column.
                        int i = x * vertexCountZ + z;

                        float posX = x * offsetX + startX;
                        float posZ = z * offsetZ + startZ;

                        // the higher the bluer.
                        int pixelData = heightData[x * vertexCountZ + z];
                        // Takes bits 16 to 23 of the pixel, giving 0 to 255. After /5 - 7, posY
                        // lies between -7 and 44; for example, a value of 200 gives 33.
                        int height = (pixelData & 0x00ff0000) >> 16;    // make bluer possible
                        float posY = height / 5f - 7.0f;    // I chose to let at most appear an island (of about 23m)

                        maxHeight = posY > maxHeight ? posY : maxHeight;
                        minHeight = posY < minHeight ? posY : minHeight;

                        localVertexData[i] = new SimpleTerrainVertex(
                            new Vector3(posX, posY, posZ),
                            Vector3.Zero,
                            tileFactor * x, tileFactor * z);
                    }
                }

                // indices
                int nbPatchesX = vertexCountX - 1;          
                // 127 × 127 = 16129 quads, 32258 triangles and 96774 indices.
                int nbPatchesZ = vertexCountZ - 1;
                int nbPatches = nbPatchesX * nbPatchesZ;            // no of quads
                int nbTriangles = 2 * nbPatches;                    // 2 triangles per quad
                int nbIndicesToBufferize = 3 * nbTriangles;         // 3 indices for 1 triangle
                // for completion we set the index buffer
                localIndexData = new short[nbIndicesToBufferize];

                // for the normals, I used code from creators.xna.
                int num = 0;
                // tri is the top-left vertex of the current quad. The extra increment after each
                // column skips z = 127, which has no quad below it, so tri lands on the next
                // column's first vertex.
                short tri = 0;
                for (int x = 0; x < nbPatchesX; x++)
                {
                    for (int y = 0; y < nbPatchesZ; y++)
                    {
                        short topLeft = tri;
                        short topRight = (short)(tri + vertexCountZ);
                        short botLeft = (short)(tri + 1);

                        // calculate normal:
                        Vector3 normal = Vector3.Cross(
                            localVertexData[botLeft].Position - localVertexData[topLeft].Position,
                            localVertexData[topRight].Position - localVertexData[topLeft].Position);

                        normal.Normalize();

                        localVertexData[topLeft].Normal += normal;
                        localVertexData[topRight].Normal += normal;
                        localVertexData[botLeft].Normal += normal;

                        localIndexData[num++] = topLeft;
                        localIndexData[num++] = topRight;
                        localIndexData[num++] = botLeft;

                        // lower right
                        topLeft = (short)(tri + vertexCountZ + 1);
                        topRight = (short)(tri + 1);
                        botLeft = (short)(tri + vertexCountZ);

                        normal = Vector3.Cross(
                            localVertexData[botLeft].Position - localVertexData[topLeft].Position,
                            localVertexData[topRight].Position - localVertexData[topLeft].Position);
                        normal.Normalize();

                        localVertexData[topLeft].Normal += normal;
                        localVertexData[topRight].Normal += normal;
                        localVertexData[botLeft].Normal += normal;

                        localIndexData[num++] = topLeft;
                        localIndexData[num++] = topRight;
                        localIndexData[num++] = botLeft;

                        tri++;
                    }
                    tri++;
                }
            }

            public void PrepareReflection(Matrix world, Matrix view, Matrix projection, Vector3 lightDirection)
            {
                device.Clear(Color.CornflowerBlue);

                # region matrices
                // the issue is simple: we want to render reflections only if the terrain is above water.
                // otherwise we have artifacts like these ones:
                // the pixel I want to render has reflections. But the weird thing is that it comes from the earth...
                // this is because we reflect the camera without testing if we reflect a surface that is above the water or below.
                // we can do this by defining a plane that represents the water, and then clipping by this plane.
                // pixels can only be rendered on one side of this plane.
                Microsoft.Xna.Framework.Plane plane = new Microsoft.Xna.Framework.Plane(new Vector3(0, 1, 0), -1);
                // Normal (0, 1, 0) with D = -1 is the plane y = 1, since n·p + D = 0 gives y - 1 =
                // 0. The plane is transformed with the same matrices as the mirrored draw, so it
                // clips those vertices where they end up.
                Matrix reflection = Matrix.CreateReflection(plane);
                plane = Microsoft.Xna.Framework.Plane.Transform(plane, world * reflection * view * projection);
                device.ClipPlanes[0].Plane = plane;          // That's where the clipping plane is used. A plane has 4 coefs
                device.ClipPlanes[0].IsEnabled = true;       // the second parameter is enabling clipping planes. However, I did not find yet what clipping plane 0 is.
                // Mirroring reverses triangle winding, so culling is flipped for the reflected
                // pass and set back to CullCounterClockwiseFace afterwards.
                device.RenderState.CullMode = CullMode.CullClockwiseFace;
                #endregion
                // The reflection is folded into the view matrix, so Draw renders the mirrored
                // terrain without any change of its own.
                this.Draw(world, reflection * view, projection, lightDirection);
                // Clipping is switched off again so the normal terrain and water passes are not
                // cut at the water plane.
                device.ClipPlanes.DisableAll();
                device.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

                // Copies the rendered reflection into reflectionMap, which Reset sized to the
                // viewport. DrawWater then samples it.
                device.ResolveBackBuffer(reflectionMap);
            }

            public void Draw(Matrix world, Matrix view, Matrix projection, Vector3 lightDirection)
            {
                device.Vertices[0].SetSource(vb, 0, SimpleTerrainVertex.SizeInBytes);
                device.Indices = ib;
                device.VertexDeclaration = declaration;

                // Holds view × projection only; the world matrix is prepended when the parameter
                // is set.
                Matrix worldViewProjection = view * projection;

                terrainShader.CurrentTechnique = terrainShader.Techniques["Terrain"];
                terrainShader.Parameters["WorldMatrix"].SetValue(world);
                terrainShader.Parameters["WorldViewProjectionMatrix"].SetValue(world * worldViewProjection);
                terrainShader.Parameters["LightDirection"].SetValue(lightDirection);
                terrainShader.Parameters["DetailMap1"].SetValue(detailMap1);
                terrainShader.Parameters["DetailMap2"].SetValue(detailMap2);
                terrainShader.Parameters["DetailMap3"].SetValue(detailMap3);
                terrainShader.Parameters["DetailMap4"].SetValue(detailMap4);
                terrainShader.Parameters["MaxHeight"].SetValue(maxHeight);
                terrainShader.Parameters["MinHeight"].SetValue(minHeight);

                // SaveState makes End restore the device state that the effect changed.
                terrainShader.Begin(SaveStateMode.SaveState);
                foreach (EffectPass pass in terrainShader.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    // Draws the whole grid in one call: 96774 / 3 = 32258 triangles.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, localVertexData.Length, 0, localIndexData.Length / 3);
                    pass.End();
                }
                terrainShader.End();
            }

            public void DrawWater(Matrix world, Matrix view, Matrix projection, float gt, Vector3 campos, Vector3 lightDirection)
            {
                device.Vertices[0].SetSource(vb, 0, SimpleTerrainVertex.SizeInBytes);
                device.Indices = ib;
                device.VertexDeclaration = declaration;

                Matrix worldViewProjection = view * projection;

                // Water reuses the terrain's vertex and index buffers and switches only the
                // technique and its inputs.
                terrainShader.CurrentTechnique = terrainShader.Techniques["Water"];
                terrainShader.Parameters["WorldMatrix"].SetValue(world);
                terrainShader.Parameters["WorldViewProjectionMatrix"].SetValue(world * worldViewProjection);
                terrainShader.Parameters["LightDirection"].SetValue(lightDirection);
                terrainShader.Parameters["WaveMap"].SetValue(waveMap);
                terrainShader.Parameters["ReflectionMap"].SetValue(reflectionMap);
                terrainShader.Parameters["ApplicationTime"].SetValue(gt);
                terrainShader.Parameters["CameraPosition"].SetValue(campos);

                terrainShader.Begin(SaveStateMode.SaveState);
                foreach (EffectPass pass in terrainShader.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, localVertexData.Length, 0, localIndexData.Length / 3);
                    pass.End();
                }
                terrainShader.End();
            }

            public void Reset(GraphicsDevice device, ContentManager cm, string subDir)
            {
                heightMap = cm.Load<Texture2D>(subDir + "height");

                heightData = new int[heightMap.Width * heightMap.Height];
                heightMap.GetData<int>(heightData);     // 32 bits because of Alpha

                // we can regenerate the grid based on new heightmap
                if (localVertexData == null)
                {
                    CreateGrid();
                }

                // GPU buffers are recreated on every Reset from the local vertex and index copies.
                vb = new VertexBuffer(device, typeof(SimpleTerrainVertex), localVertexData.Length, BufferUsage.WriteOnly);
                vb.SetData(localVertexData);

                ib = new IndexBuffer(device, typeof(short), localIndexData.Length, BufferUsage.WriteOnly);
                ib.SetData(localIndexData);

                declaration = new VertexDeclaration(SimpleTerrainVertex.DeclarationElements);

                terrainShader = cm.Load<Effect>(subDir + "SimpleTerrain");
                detailMap1 = cm.Load<Texture2D>(subDir + "sand");
                detailMap2 = cm.Load<Texture2D>(subDir + "grass");
                detailMap3 = cm.Load<Texture2D>(subDir + "stone2");
                detailMap4 = cm.Load<Texture2D>(subDir + "snow");

                waveMap = cm.Load<Texture2D>(subDir + "waves_bump2");
                reflectionMap = new ResolveTexture2D(device, device.Viewport.Width, device.Viewport.Height, 0, SurfaceFormat.Color);

                // The device is stored last. Draw, DrawWater and PrepareReflection all use it, so
                // Reset must precede them.
                this.device = device;
            }

            public void Dispose()
            {
                // Releases only the GPU objects created in Reset; the textures and effect come
                // from the ContentManager. Each field is nulled, so a second call does nothing.
                if (vb != null)
                {
                    vb.Dispose();
                    vb = null;
                }
                if (ib != null)
                {
                    ib.Dispose();
                    ib = null;
                }
                if (declaration != null)
                {
                    declaration.Dispose();
                    declaration = null;
                }
                if (reflectionMap != null)
                {
                    reflectionMap.Dispose();
                    reflectionMap = null;
                }
            }
        }

        [Serializable]
        public struct SimpleTerrainVertex
        {
            /// <summary>
            /// 3 + 3 + 2 floats × 4 bytes = 32. This must agree with the offsets 0, 12 and 24 in
            /// DeclarationElements.
            /// </summary>
            public const short SizeInBytes = 32;
            public Vector3 Position;
            public Vector3 Normal;
            public Vector2 TileUV;
            public SimpleTerrainVertex(Vector3 p, Vector3 n, float tileU, float tileV)
            {
                Position = p;
                Normal = n;
                TileUV = new Vector2(tileU, tileV);
            }

            public static VertexElement[] DeclarationElements
            {
                get
                {
                    // Offsets match the field order: Position at 0, Normal at 12, TileUV at 24,
                    // used as texture coordinate 0.
                    VertexElement[] result = new VertexElement[]{                  
                 new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                 new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                 new VertexElement(sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)};
                    return result;
                }
            }
        }
    }
}
