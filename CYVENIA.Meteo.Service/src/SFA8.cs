namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// Пиранометр SFA8
    /// </summary>
    public class SFA8 : Radiometer
    {
        /// <summary>
        /// MinValue marks "coefficient not yet known" until a long packet supplies it.
        /// </summary>
        protected double coefficient = double.MinValue;
        protected double offset = 0;
        protected double mV;
        protected Temperature temperature;
        
        protected byte typDev = 0x3B; 
        protected byte idDev = 0;
        
        protected int angleX =0;
        protected int angleY =0;
        State? state =null;

        
        public double Coefficient
        {
            get { return coefficient; }
            set { coefficient = value; }
        }
        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }
        /// <summary>
        ///  Преобразовать кВтч/м2 мВ
        /// </summary>
        /// <param name="_value"></param>
        /// <returns></returns>
        public double ToMV(double _value)
        {
            double ret = double.MinValue;
            // Returns double.MinValue while no coefficient has been set.
            if (coefficient > double.MinValue)
            {
                ret = _value * coefficient;
            }
            return ret;
        }
        public double Millivolt { get { return mV; } }
        public Temperature Temperature { get { return temperature; } }
        public byte Typ { get { return typDev; } set { typDev = value; } }
        public byte ID { get { return idDev; } }
        public int Subchannel { get { return subchannel; } }
        public State? DeviceState { get { return state; } }

        protected int subchannel = 0;

        /// <summary>
        /// The default type is 0x3C, not the 0x3B field initialiser, with ID 0x30.
        /// </summary>
        public SFA8()
        {
           
            this.SetTypeAndId(0x3C, 0x30);
            
        }
        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="_typdev">ТИП ДАТЧИКА (SFA8 &lt;- 0x3B -&gt; )</param>
        /// <param name="_iddev">ИД Датчика (по умолчанию 0x30 = 48)</param>
        public SFA8( byte _typdev, byte _iddev)
        {
            this.SetTypeAndId( _typdev, _iddev);
            
        }

        private void SetTypeAndId( byte _typdev, byte _iddev)
        {
            typDev = _typdev;
            idDev = _iddev;
          
        }
        /// <summary>
        /// The type changes only when the given ID matches this instance's ID.
        /// </summary>
        public void ReSetTYP( byte _iddev, byte _typdev)
        {
            if (_iddev == idDev)
                typDev = _typdev;
        }
     

        // Входящий массив содержит в себе
        // отформатированные значения портов 
        // 0 байт: тип датчика
        // 1 байт: 
        // 
        // 0 байт - Тип датчика = 0x33;
        // 1 байт - ID = int(0x30 + ID);
        // 2 байт - инф.байт
        // 3-8 байты полева отчис  +0030
        // 9-12 - температура
        //  13-15 угол Х 16 - 18  у 19 - 24 - К
        //  25 - 28  - стандартизированное значение сигнала термобатареи [-,---]
        //  29 - чек-сумма
        public void Readin(byte[] packet)
        {

            byte[] dp = new byte[packet.Length];
            System.Array.Copy(packet, dp, dp.Length);
            // Fewer than 9 bytes cannot hold the value field at bytes 3..8.
            if (dp.Length < 9)
                throw new ArgumentOtherDeviceException();
            byte type = dp[0];
            byte id = dp[1];
            id -= 0x30;
            int ang = 0;
            double energy = 0;
            // Packets with another type byte are rejected, so type 0x3B and others share this
            // reader.
            if (type == typDev)
            {
                this.state =  GetStatus(dp[2]);
                ang = Custom.GetInteger(dp, 1, 1);
                energy =Custom.GetDouble(dp, 3, 6, 1);
                // Если датчик освещенности и отрицательное значение - то 0
                energy = (typDev != 0x3B && energy < 0 ? 0 : energy);
                // Only packets of 25 bytes or more carry temperature, angles and the coefficient.
                // Shorter ones keep the previous values.
                if (dp.Length > 24)
                {
                    temperature = new Temperature(Custom.GetDouble(dp, 9, 4, 1));
                    angleX = Custom.GetInteger(dp, 13, 3);
                    angleY = Custom.GetInteger(dp, 16, 3);
                    coefficient = Custom.GetDouble(dp, 19, 6, 2);
                }

                // The energy value is stored as read, and mV is then derived from it.
                this.Readin(energy);
                // With no coefficient yet, this divides by double.MinValue and gives about 0.
                mV =System.Math.Round( energy / coefficient,3);
            }
            else
            {
                throw new ArgumentOtherDeviceException();
            }
        }

        public virtual void Readin(double energy)
        {
            base.Readin(new Sunlight(energy));
        }
        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Coefficient: {0}, Offset: {1}", coefficient, offset);
        }
        /// <summary>
        /// Получение кодов состояний.
        /// </summary>
        /// <param name="s">Код состояния, полученный с датчика</param>
        /// <returns>Код состояния</returns>
        public static State GetStatus(byte s)
        {
            // Subtraction binds before &, so this is (s − 0x30) & 0x17. For example, 0x32 gives
            // NoHorizon and 0x36 gives NoHorizon | OutOfRange.
            return (State)(s - 0x30 & 23);
        }
        /// <summary>
        /// Получить текущий статус датчика
        /// </summary>
        /// <returns></returns>
        public string GetStatus()
        {
            return GetStatus(this.state);
        }

        /// <summary>
        /// Получение кодов состояний SFA8.
        /// </summary>
        /// <param name="s">Код состояния, полученный с датчика</param>
        /// <returns>Строка кода состояния</returns>
        public static string GetStatus(State ?s)
        {
            string Str = "";
            // A null state means no packet has been decoded yet.
            if (s == null)
            {
                Str = "Unknown";
            }
            else
            {
                // A fault text starts with the hex code. For example, state 6 gives "6 NoHorizon
                // OutOfRange".
                Str = string.Format("{0:x}", (byte)s);
                {
                    if (s.Value == State.Correct) Str = "Correct";
                    else
                    {
                        if ((s.Value & State.NoHorizon) != State.Correct) Str += " NoHorizon";
                        if ((s.Value & State.ThermoElementBreak) != State.Correct) Str += " ThermoElementBreak";
                        if ((s.Value & State.OutOfRange) != State.Correct) Str += " OutOfRange";
                        
                        if ((s.Value & State.TimeOut) != State.Correct) Str += " TimeOut";
                    }
                }
            }
            return Str.Trim();
        }
        /// <summary>
        /// Получить текущий статус
        /// </summary>
        /// <returns></returns>
        public string GetStatusRu()
        {
            return GetStatusRu(state);
        }
        /// <summary>
        /// Получение кодов состояний SFA8.
        /// </summary>
        /// <param name="st">Код состояния, полученный с датчика</param>
        /// <returns>Строка кода состояния на русском</returns>
        public string GetStatusRu(State? st)
        {
            string Str = "";
            if (st == null)
            {
                Str = "Неизвестно";
            }
            else
            {
                if (st.Value == State.Correct) 
                {
                    Str = "Исправен";
                }
                else
                {
                    if ((st.Value & State.NoHorizon) != State.Correct) Str += " Отсутствует горизонт";
                    if ((st.Value & State.ThermoElementBreak) != State.Correct) Str += " Обрыв термоэлемента";
                    if ((st.Value & State.OutOfRange) != State.Correct) Str += " Вход за пределы измерения";
                        
                    if ((st.Value & State.TimeOut) != State.Correct) Str += " TimeOut";
                }
            }
            return Str.Trim();
        }

        /// <summary>
        /// Установить состояние="TimeOut"
        /// </summary>
        public void TimeOutState()
        {
            // On a null state the lifted | leaves it null, so the text stays "Unknown".
            this.state |= State.TimeOut;
        }
		public override void GetInstrumentData(InstrimentInfo info)
		{
			base.GetInstrumentData(info);
            info.AddValue("Millivolt", System.Math.Round(mV, 3));
		}
        
        // Коды состояний.
        [System.Flags]
        public enum State
        {
            /// <summary>
            /// Все нормально
            /// </summary>
            Correct = 0,
            /// <summary>
            /// Обрыв термоэлемента
            /// </summary>
            ThermoElementBreak = 0x01,
            /// <summary>
            /// Отсутствие горизонта
            /// </summary>
            NoHorizon = 0x02,
            /// <summary>
            /// Вход за пределы измерения
            /// </summary>
            OutOfRange = 0x4,

            TimeOut = 0x10
        }

    }
}
