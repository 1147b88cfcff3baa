namespace MomottoCrash
{
    /// <summary>
    /// ゲーム全体で使用する定数を管理するクラス
    /// </summary>
    public static class GameConstants
    {
        #region タイミング判定の定数

        /// <summary>
        /// Perfect判定のスコア値
        /// </summary>
        public const int PERFECT_SCORE = 100;

        /// <summary>
        /// Good判定のスコア値
        /// </summary>
        public const int GOOD_SCORE = 50;

        /// <summary>
        /// Bad判定のスコア値
        /// </summary>
        public const int BAD_SCORE = 0;

        /// <summary>
        /// Perfect判定のタイミング許容時間（秒）
        /// </summary>
        public const float PERFECT_TIMING_WINDOW = 0.3f;

        /// <summary>
        /// Good判定のタイミング許容時間（秒）
        /// </summary>
        public const float GOOD_TIMING_WINDOW = 1.0f;

        /// <summary>
        /// Bad判定のタイミング許容時間（秒）
        /// </summary>
        public const float BAD_TIMING_WINDOW = 2.0f;

        #endregion

        #region ゲームプレイの定数

        /// <summary>
        /// ノーツの生成Y座標
        /// </summary>
        public const float NOTE_SPAWN_Y_POSITION = 7.5f;

        /// <summary>
        /// 遺魂（RemainSoul）の距離閾値
        /// </summary>
        public const float REMAIN_SOUL_DISTANCE_THRESHOLD = 2.5f;

        /// <summary>
        /// 猫キスノーツの終端を検索する範囲
        /// </summary>
        public const int CAT_END_SEARCH_RANGE = 30;

        /// <summary>
        /// コンボ演出の開始マイルストーン
        /// </summary>
        public const int COMBO_MILESTONE_FIRST = 5;

        /// <summary>
        /// コンボ演出のインターバル
        /// </summary>
        public const int COMBO_MILESTONE_INTERVAL = 10;

        #endregion

        #region ランク判定の閾値

        /// <summary>
        /// FULL COMBO判定の最小スコア
        /// </summary>
        public const int RANK_FULL_THRESHOLD = 95;

        /// <summary>
        /// GOOD判定の最小スコア
        /// </summary>
        public const int RANK_GOOD_THRESHOLD = 60;

        /// <summary>
        /// NORMAL判定の最小スコア
        /// </summary>
        public const int RANK_NORMAL_THRESHOLD = 30;

        #endregion

        #region その他

        /// <summary>
        /// 遺魂（RemainSoul）の初期数
        /// </summary>
        public const int MAX_REMAIN_SOULS = 8;

        /// <summary>
        /// ターゲットフレームレート
        /// </summary>
        public const int TARGET_FRAME_RATE = 60;

        #endregion
    }
}
