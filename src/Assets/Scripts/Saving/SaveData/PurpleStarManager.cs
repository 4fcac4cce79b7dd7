namespace BrataRen.MergeDragons
{
    // Purple stars: a goal reward of fallen stars may come as a purple star instead, a few times per 8-hour cycle.
    // Saved as SaveData_PurpleStarManager (the next refill appointment and the stars left in this cycle).
    public static class PurpleStarManager
    {
        public const int k_cycleSeconds = 28800;
        public const int k_starsPerCycle = 3;

        static TimeStamp s_refillAppointment;
        static int s_starsLeft = k_starsPerCycle;

        static void Refill()
        {
            if (s_refillAppointment == null)
            {
                s_refillAppointment = new TimeStamp(k_cycleSeconds);
                s_starsLeft = k_starsPerCycle;
                return;
            }
            if (s_refillAppointment.Appointment_GetElapsedCycles(k_cycleSeconds, true) > 0)
                s_starsLeft = k_starsPerCycle;
        }

        // True (and one star of this cycle used) when a purple star may fall now.
        public static bool CanCreatePurpleStar()
        {
            Refill();
            if (s_starsLeft <= 0) return false;
            s_starsLeft--;
            return true;
        }

        public static SaveData_PurpleStarManager GetSaveDataObject()
        {
            Refill();
            return new SaveData_PurpleStarManager
            {
                m_purpleStarAppt = s_refillAppointment.GetSaveDataObject(),
                m_purpleStarsLeft = s_starsLeft,
            };
        }

        public static void InitFromSaveData(SaveData_PurpleStarManager data)
        {
            if (data == null || data.m_purpleStarAppt == null)
            {
                s_refillAppointment = null;
                s_starsLeft = k_starsPerCycle;
                return;
            }
            s_refillAppointment = new TimeStamp(data.m_purpleStarAppt);
            s_starsLeft = data.m_purpleStarsLeft;
            Refill();
        }
    }
}
