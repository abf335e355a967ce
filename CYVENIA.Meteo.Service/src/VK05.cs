/*
 * Decodes raw heliograph packets and feeds them into Heliograph's sunshine tracking. A packet of
 * at least four bytes that starts with 0x3C yields a device state from the low four bits of its
 * second byte and a shine flag from its fourth byte. These become a Sunshining reading, stamped
 * from the injected IDateTime when one was given, which is passed to Readin. TimeOutState closes
 * open sunshine at the last packet time and adds the TimeOut flag, which stays set until the next
 * valid packet replaces the state.
 */
using System;
using CYVENIA.Meteo.Service.DateAndTime;

namespace CYVENIA.Meteo.Service
{
    public class VK05 : Heliograph
    {
        private IDateTime _dateTime;
        private bool sun_state = false;
        private State device_state = State.Correct;

        public VK05()
        { }

        public VK05(IDateTime dateTime)
        {
            _dateTime = dateTime;
        }

        public VK05(Heliograph heliograph)
            : base(heliograph)
        { }

        /// <summary>
        /// Bit flags: the low four bits come from the packet status byte, TimeOut is set only by
        /// TimeOutState, and Correct means no bit is set.
        /// </summary>
        [Flags]
        public enum State
        {
            Correct = 0x00,
            Heating = 0x08,
            ShortCircuit = 0x01,
            Break = 0x02,
            TemperatureRange = 0x04,
            TimeOut = 0x10
        }

        public void Readin(byte[] packet)
        {
            if (packet == null)
            {
                throw new ArgumentNullException();
            }

            if (packet.Length < 4) throw new ArgumentOutOfRangeException();

            // Decodes a copy, so later changes to the caller's array do not affect decoding.
            var bytes = new byte[packet.Length];
            Array.Copy(packet, bytes, bytes.Length);

            if (bytes[0] == 0x3C)
            {
                device_state = GetStatus(bytes[1]);
                // Only this exact byte value means sunshine; any other value is read as no sun.
                if (bytes[3] == 0x31) sun_state = true;
                else sun_state = false;
                var sunshining = _dateTime == null
                    ? new Sunshining(sun_state)
                    : new Sunshining(sun_state,_dateTime.DateTime);
                // Calls the Heliograph Readin overload with the decoded reading, which updates the
                // sunshine times and raises the packet event.
                Readin(sunshining);
            }
            else
            {
                var error = "";
                foreach (var x in bytes)
                {
                    error = error + " " + x.ToString("X2");
                }
            }
        }

        public State DeviceState
        {
            get { return device_state; }
        }

        /// <summary>
        /// Метод вызывается при tame-out-е солнца
        /// </summary>
        public void TimeOutState()
        {
            // last_packet must already hold a value, so this is valid only after at least one
            // reading has arrived.
            SetTimeOutShining(last_packet.Value);
            // The flag is OR-ed in and disappears only when the next valid packet sets the state
            // from its status byte.
            device_state |= State.TimeOut;
        }

        /// <summary>
        /// Получает состояние прибора
        /// </summary>
        /// <param name="s">Пакет от прибора</param>
        /// <returns>Состояние прибора</returns>
        private static State GetStatus(byte s)
        {
            // Keeps the low four bits, so the TimeOut bit 0x10 can never come from a packet; for
            // example, 0x29 gives Heating | ShortCircuit.
            return (State)(s & 0x0F);
        }

        private string GetStatusRu(State s)
        {
            string text = "";
            
            if ((s & (State.ShortCircuit | State.Break | State.TemperatureRange | State.TimeOut)) == State.Correct)
                text = "Исправен.";
            else
            {
                if ((s & State.Break) != 0)
                    text += "Вероятен обрыв фотоприемника.";
                if ((s & State.ShortCircuit) != 0)
                    text += " Вероятно КЗ фотоприемника.";
                if ((s & State.TemperatureRange) != 0)
                    text += " Выход температуры за пределы (меньше 5°С и больше 50°С).";
                if ((s & State.TimeOut) != 0)
                    text += " Тайм-Аут";
            }

            if ((s & State.Heating) == State.Heating) text += " Включен обогрев.";

            return text.Trim();
        }

        private string GetStatus(State s)
        {
            string text = "";

            // Heating is left out of this mask, so a device with only the heater on still reports
            // Correct, with Heating appended below; Heating | Break gives "Break Heating".
            if ((s & (State.ShortCircuit | State.Break | State.TemperatureRange | State.TimeOut)) == State.Correct)
                text = "Correct";
            else
            {
                if ((s & State.Break) != 0)
                    text += "Break";
                if ((s & State.ShortCircuit) != 0)
                    text += " ShortCircuit";
                if ((s & State.TemperatureRange) != 0)
                    text += " OutOfTemperatureRange";
                if ((s & State.TimeOut) != 0)
                    text += " TimeOut";
            }

            if ((s & State.Heating) == State.Heating) text += " Heating";

            // Trim removes the leading space when Break is absent, so ShortCircuit alone gives
            // "ShortCircuit".
            return text.Trim();
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            // Appends the state after the base class's Sun entry, giving a record like Sun: 'yes',
            // State: 'Correct'.
            info.AddValue("State", GetStatus(device_state));
        }
    }
}
