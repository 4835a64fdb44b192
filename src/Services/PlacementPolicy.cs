/*
 * Decides where movie forms start and when a form's right or bottom edge counts as past a fraction
 * of the display. PlacementPolicyProvider holds one settable policy instance, which defaults to
 * DefaultPlacementPolicy.
 */
using System.Windows.Forms;

namespace avitest04.Services
{
    // スレッショルド判定用の小さなポリシーインターフェース
    public interface IPlacementPolicy
    {
        double ThreshCRv { get; set; }
        double ThreshCRh { get; set; }

        // フォームの右端・下端が threshold を超えているかどうかの判定
        bool IsBeyondHorizontalThreshold(int formRight, int displayWidth);
        bool IsBeyondVerticalThreshold(int formBottom, int displayHeight);

        // 最初のフォーム配置を決める（初期位置だけ）
        void PositionFirstForm(frmMovie movie, FrmController controller);
    }

    // シンプルなデフォルト実装（後で他の実装に差し替え可）
    public class DefaultPlacementPolicy : IPlacementPolicy
    {
        /// <summary>
        /// A default of 1.0 makes the threshold the full display extent.
        /// </summary>
        public double ThreshCRv { get; set; } = 1.0;
        public double ThreshCRh { get; set; } = 1.0;

        /// <summary>
        /// Moves the form to the top-left of the display chosen by ScreenMetrics. A null argument
        /// leaves it where it is.
        /// </summary>
        public void PositionFirstForm(frmMovie movie, FrmController controller)
        {
            if (movie == null || controller == null) return;
            var metrics = ScreenMetrics.GetDisplayMetrics(controller);
            Screen display = metrics.screen;

            movie.Top = display.Bounds.Top;
            movie.Left = display.Bounds.Left;
        }

        /// <summary>
        /// For example, ThreshCRh 0.8 and width 1920 give a limit of 1536, so a right edge at 1600
        /// is beyond it.
        /// </summary>
        public bool IsBeyondHorizontalThreshold(int formRight, int displayWidth) =>
            formRight > ThreshCRh * displayWidth;

        public bool IsBeyondVerticalThreshold(int formBottom, int displayHeight) =>
            formBottom > ThreshCRv * displayHeight;
    }

    // プロバイダ（テストで差し替え可能にする）
    public static class PlacementPolicyProvider
    {
        // app 全体で共有する placement policy。差し替える場合はここを変更する
        public static IPlacementPolicy Instance { get; set; } = new DefaultPlacementPolicy();
    }
}
