// Stand-in for OpenCVForUnity's Utils: copies between Unity textures (Color32 pixels, rows
// bottom-up) and 8-bit RGBA Mats (rows top-down, as OpenCV images are).
using System;
using UnityEngine;

namespace OpenCVForUnity
{
    public static class Utils
    {
        /// <summary>
        /// Copies the camera's current frame into mat (CV_8UC4, the texture's height x width),
        /// turned upside down so that row 0 is the top of the picture. bufferColors (width*height)
        /// receives the frame's pixels as the texture gives them.
        /// </summary>
        public static void webCamTextureToMat(WebCamTexture webCamTexture, Mat mat, Color32[] bufferColors)
        {
            if (webCamTexture == null || mat == null)
                throw new ArgumentNullException(webCamTexture == null ? "webCamTexture" : "mat");
            int width = webCamTexture.width, height = webCamTexture.height;
            CheckMat(mat, width, height);
            if (bufferColors == null || bufferColors.Length != width * height)
                throw new ArgumentException("bufferColors must hold width * height pixels");

            webCamTexture.GetPixels32(bufferColors);
            ColorsToMat(bufferColors, mat, width, height);
        }

        /// <summary>
        /// Copies mat (CV_8UC4, the texture's height x width, row 0 at the top) into the texture,
        /// turned back to Unity's bottom-up rows, and applies it. bufferColors (width*height) is
        /// used as the pixel buffer.
        /// </summary>
        public static void matToTexture2D(Mat mat, Texture2D texture2D, Color32[] bufferColors)
        {
            if (mat == null || texture2D == null)
                throw new ArgumentNullException(mat == null ? "mat" : "texture2D");
            int width = texture2D.width, height = texture2D.height;
            CheckMat(mat, width, height);
            if (bufferColors == null || bufferColors.Length != width * height)
                throw new ArgumentException("bufferColors must hold width * height pixels");

            for (int y = 0; y < height; y++)
            {
                int off = mat.index(y, 0);
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++, off += 4)
                    bufferColors[row + x] = new Color32(mat.m_Data[off], mat.m_Data[off + 1], mat.m_Data[off + 2], mat.m_Data[off + 3]);
            }
            texture2D.SetPixels32(bufferColors);
            texture2D.Apply();
        }

        private static void CheckMat(Mat mat, int width, int height)
        {
            if (mat.type() != CvType.CV_8UC4 || mat.cols() != width || mat.rows() != height)
                throw new ArgumentException("The Mat must be CV_8UC4 and the texture's size (" + width + "x" + height + "), not " + mat);
        }

        private static void ColorsToMat(Color32[] colors, Mat mat, int width, int height)
        {
            for (int y = 0; y < height; y++)
            {
                int off = mat.index(y, 0);
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++, off += 4)
                {
                    Color32 c = colors[row + x];
                    mat.m_Data[off] = c.r;
                    mat.m_Data[off + 1] = c.g;
                    mat.m_Data[off + 2] = c.b;
                    mat.m_Data[off + 3] = c.a;
                }
            }
        }
    }
}
