/*
 * Gives every vertex of every mesh in SBManager.blockList a grey vertex colour, and holds a
 * ray-cast occlusion test against mesh triangles and a flat ground plane at height zero. calculate
 * rebuilds the shared directionArray first, and calculateAmbientOcclusionForPoint walks that
 * array, so calculate must have run once before it. The per-point result counts the directions
 * that travel 4 units without a hit. calculate itself sets each colour from the vertex height, not
 * from the ray test.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Snippets;

namespace TordeNo.AmbientOcclusion
{
    static class AmbientOcclusionCalculation
    {
        static Vector3[] directionArray;

        /// <summary>
        /// Draws 16 random vectors with components from cpp.fRandBetween(-1, 1) and adds all eight
        /// sign combinations of each. That gives 128 directions, symmetric about the X, Y and Z
        /// axes, and the vectors are not normalized.
        /// </summary>
        static void buildRayDirections()
        {
            List<Vector3> dalist = new List<Vector3>();
            for (int i = 0; i < 16; i++)
            {
                float x = cpp.fRandBetween(-1, 1);
                float y = cpp.fRandBetween(-1, 1);
                float z = cpp.fRandBetween(-1, 1);
                dalist.Add(new Vector3(x, y, z));
                dalist.Add(new Vector3(-x, y, z));
                dalist.Add(new Vector3(x, -y, z));
                dalist.Add(new Vector3(-x, -y, z));
                dalist.Add(new Vector3(x, y, -z));
                dalist.Add(new Vector3(-x, y, -z));
                dalist.Add(new Vector3(x, -y, -z));
                dalist.Add(new Vector3(-x, -y, -z));
            }

            directionArray = dalist.ToArray();
        }

        //Posa un terra a l'alÁada 0 i mira si el raig el talla dins de la distancia maxima
        static bool checkTerrainOcclusion(Vector3 point, Vector3 dir, float maxDistance)
        {
            float lineCut;
            Vector3? collisionPoint;
            // The plane through the origin spanned by the X and Z axes is the ground at Y = 0.
            Vector3 terrainPos = new Vector3(0, 0, 0);
            Vector3 terrainu = new Vector3(1, 0, 0);
            Vector3 terrainv = new Vector3(0, 0, 1);
            collisionPoint = Geom.linePlaneCollision(terrainPos,
                terrainu,
                terrainv,
                point,
                dir, out lineCut);

            if (!collisionPoint.HasValue)
                return false;

            // A cut behind the start point (negative) or past maxDistance does not occlude.
            if (lineCut > maxDistance || lineCut < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Mira si aquest punt s'intercepta!
        /// </summary>
        /// <param name="point">Punt inicial del raig</param>
        /// <param name="dir">Direccio del raig</param>
        /// <param name="maxDistance">Distancia maxima</param>
        /// <returns>Cert si el raig s'intercepeta amb l'escenari</returns>
        static bool isOccluded(Vector3 point, Vector3 dir, float maxDistance)
        {
            // For each face, the ray is cut with the face's plane, and only a cut within range and
            // inside the triangle counts; the first such hit returns true.
            foreach (SBBlock block in SBManager.blockList)
            {
                foreach (SBMesh m in block.meshList)
                {
                    int nFace = m.getNumFaces();

                    for (int i = 0; i < nFace; i++)
                    {
                        Vector3 p0;
                        Vector3 p1;
                        Vector3 p2;

                        m.getFacePosition(i, out p0, out p1, out p2);
                        
                        float lineCut;
                        Vector3? collisionPoint;

                        collisionPoint = Geom.linePlaneCollision(p0,
                            p1,
                            p2,
                            point,
                            dir,out lineCut);

                        if (!collisionPoint.HasValue)
                            continue;

                        if (lineCut > maxDistance || lineCut < 0)
                            continue;

                        float crapu;
                        float crapv;
                        // Hits closer than 0.001 are ignored, so a start point lying on a face
                        // does not count that face as an occluder.
                        float distance = Vector3.Distance(collisionPoint.Value, point);
                        if (distance < 0.001f || distance > maxDistance)
                            continue;

                        bool r = Geom.isPointInsideTriangle(collisionPoint.Value,
                            p0,p1,p2,out crapu,out crapv);

                        if (r == true)
                        {
                            return true;
                        }

                    }
                }

                break;
            }

            // When no face blocks the ray, the ground plane decides.
            return checkTerrainOcclusion(point, dir, maxDistance);
        }

        /// <summary>
        /// The free fraction is doubled and clamped. With 128 directions, 64 or more free rays give
        /// 1, and 32 free rays give 2*32/128 = 0.5.
        /// </summary>
        public static float calculateAmbientOcclusionForPoint(Vector3 point)
        {
            int freeRays = 0;

            //Extremadamente poc eficiente, Óbviament
            float maximumDistance = 4f;

            // directionArray is null until calculate has run buildRayDirections.
            for (int i = 0; i < directionArray.Length; i++)
            {
                if(!isOccluded(point, directionArray[i], maximumDistance))
                {
                    freeRays++;
                }
            }

            return Tools.clampF(2f*freeRays / directionArray.Length, 0f, 1f);
        }

        public static void debugCalculateAmbientOcclusionForPoint(Vector3 point, 
            Vector3 dir)
        {
            int freeRays = 0;

            float maximumDistance = 4f;

            if (!isOccluded(point, dir, maximumDistance))
            {
                freeRays++;
            }
        }

        public static void calculate()
        {
            buildRayDirections();

            foreach (SBBlock block in SBManager.blockList)
            {
                foreach (SBMesh m in block.meshList)
                {
                    int numVertexs = m.getNumVertexs();

                    for (int i = 0; i < numVertexs; i++)
                    {
                        Vector3 pos = m.getVertexPosition(i);
                        Vector3 normal = m.getVertexNormal(i);

                        // The position is pushed 0.01 along the normal and 0.001 up before its
                        // height is read.
                        pos = pos + normal * 0.01f;
                        pos.Y += 0.001f;

                        // Brightness is 0.33 + height, clamped to [0.3, 1]. Y = 0.2 gives 0.53,
                        // stored as byte 135; heights at or below about -0.03 give 0.3 (byte 76),
                        // and Y of 0.67 or more gives 255.
                        float hack = Tools.clampF( 0.33f + pos.Y , 0.3f , 1f);

                        m.setVertexColor(i, (byte)(hack*255.0f));
                    }
                }
            }
        }

    }
}
