/*
 * Static game data: leaderboard entries, achievement IDs and the copy lines for new-car
 * notifications, all built once when the class is first used. The leaderboard table is a list that
 * also names its entries as fields, so code can read Data.leaderboard.distance.androidID while the
 * list still holds every entry in order.
 */
using System.Collections.Generic;

public class Data
{
    public class LeaderboardTable : List<DataTypes.Leaderboard>
    {
        public DataTypes.Leaderboard none = new DataTypes.Leaderboard(string.Empty);
        public DataTypes.Leaderboard distance = new DataTypes.Leaderboard("leaderboard_distance");

        public LeaderboardTable()
        {
            // Field initializers run before this body, so both entries exist here; none lands at
            // index 0 and distance at index 1.
            Add(none);
            Add(distance);
        }
    }

    public static LeaderboardTable leaderboard = new LeaderboardTable();

    public class achievement
    {
        public static DAchievement car_free = new DAchievement("achievement_free_car");
        public static DAchievement car_new = new DAchievement("achievement_new_car");
        public static DAchievement car_10 = new DAchievement("achievement_10_cars");
        public static DAchievement car_30 = new DAchievement("achievement_30_cars");
    }

    public static List<DataTypes.Copy> copy = new List<DataTypes.Copy>
    {
        new DataTypes.Copy("newcar_android_calltoaction_1", "Your free car is ready!"),
        new DataTypes.Copy("newcar_android_calltoaction_2", "A new car is waiting in the garage."),
        new DataTypes.Copy("newcar_android_subtitle_1", "Tap to unlock it."),
        new DataTypes.Copy("newcar_android_subtitle_2", "Come and take it for a drive."),
    };
}
