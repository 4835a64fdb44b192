/*
 * Colour adjustments for three-channel BGR frames through OpenCvSharp. CalculateWhiteBalanceParams
 * estimates gray-world gains with a valid flag. The gains can then be baked together with a gamma
 * curve into a 256-entry lookup table, or multiplied straight into an image.
 */
using System;
using OpenCvSharp;

namespace avitest04.Services
{
    public static class ImageProcessor
    {
        /// <summary>
        /// Fills columns 0 to 255 of row 0 of lut with BGR triples, applying gamma first and then
        /// the gain. Example: cGamma 2, i 64, gain 1.2: (64/255)^0.5 × 255 ≈ 127.7, then × 1.2 +
        /// 0.5 ≈ 153.8, stored as 153.
        /// </summary>
        public static void SetGammaLut(Mat lut, double cGamma, bool whiteBalance, bool wbParamsValid, double sB, double sG, double sR)
        {
            if (lut == null || lut.IsDisposed) return;
            
            double valB = (whiteBalance && wbParamsValid) ? sB : 1.0;
            double valG = (whiteBalance && wbParamsValid) ? sG : 1.0;
            double valR = (whiteBalance && wbParamsValid) ? sR : 1.0;

            for (int i = 0; i < 256; i++)
            {
                double valGamma = Math.Pow(i / 255.0, 1.0 / cGamma) * 255.0;
                
                // Saturating logic with rounding (+ 0.5)
                byte b = (byte)Math.Min(255.0, Math.Max(0.0, valGamma * valB + 0.5));
                byte g = (byte)Math.Min(255.0, Math.Max(0.0, valGamma * valG + 0.5));
                byte r = (byte)Math.Min(255.0, Math.Max(0.0, valGamma * valR + 0.5));
                
                lut.Set<Vec3b>(0, i, new Vec3b(b, g, r));
            }
        }

        /// <summary>
        /// Computes gray-world gains, scaling each channel so its mean matches the mean of all
        /// three. Example: means 80, 100 and 120 give a gray of 100 and gains 1.25, 1.0 and 0.833.
        /// </summary>
        public static void CalculateWhiteBalanceParams(Mat img, out double sB, out double sG, out double sR, out bool valid)
        {
            sB = sG = sR = 1.0;
            valid = false;
            if (img == null || img.Empty() || img.Channels() != 3) return;

            using (Mat tmp = new Mat())
            {
                img.ConvertTo(tmp, MatType.CV_32FC3);
                Mat[] splitMats = null;
                try
                {
                    splitMats = tmp.Split();
                    double avgB = Cv2.Mean(splitMats[0]).Val0;
                    double avgG = Cv2.Mean(splitMats[1]).Val0;
                    double avgR = Cv2.Mean(splitMats[2]).Val0;

                    // A near-zero channel mean would give a huge or infinite gain, so the neutral
                    // defaults and valid false are kept.
                    if (avgB <= 1e-6 || avgG <= 1e-6 || avgR <= 1e-6) return;

                    double grayMean = (avgB + avgG + avgR) / 3.0;
                    sB = grayMean / avgB;
                    sG = grayMean / avgG;
                    sR = grayMean / avgR;
                    valid = true;
                }
                finally
                {
                    if (splitMats != null) foreach (var m in splitMats) m?.Dispose();
                }
            }
        }

        public static void ApplyWhiteBalanceDirect(Mat img, double sB, double sG, double sR)
        {
            if (img == null || img.Empty() || img.Channels() != 3) return;
            
            using (Mat tmp = new Mat())
            {
                // Float lets the products exceed 255 until the clamp below. The final ConvertTo
                // writes the result back into img in its original type.
                img.ConvertTo(tmp, MatType.CV_32FC3);
                Mat[] splitMats = null;
                try
                {
                    splitMats = tmp.Split();
                    Cv2.Multiply(splitMats[0], new Scalar(sB), splitMats[0]);
                    Cv2.Multiply(splitMats[1], new Scalar(sG), splitMats[1]);
                    Cv2.Multiply(splitMats[2], new Scalar(sR), splitMats[2]);
                    
                    Cv2.Merge(splitMats, tmp);
                    Cv2.Min(tmp, new Scalar(255, 255, 255), tmp);
                    Cv2.Max(tmp, new Scalar(0, 0, 0), tmp);
                    
                    tmp.ConvertTo(img, img.Type());
                }
                finally
                {
                    if (splitMats != null) foreach (var m in splitMats) m?.Dispose();
                }
            }
        }
    }
}
