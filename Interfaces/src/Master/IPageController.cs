using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Interfaces.Master
{
    /// <summary>
    /// Интерфейс ПеджКонтроллера
    /// </summary>
    public interface IPageController
    {
        #region Общий код для всех мастеров (от 07.05.2012 см ММ.гггг (месяц, год) для идентификации этого варианта интерфейса)

        /// <summary>
        /// Возвращает или задает кнопки управления ПД.
        /// </summary>
        UserControl BtnController { get; set; }
        /// <summary>
        /// Возвращает кол-во элементов ПД.
        /// </summary>
        int CountItems { get; }
        /// <summary>
        /// Возвращает или задает заголовок формы.
        /// </summary>
        string FormTitle { get; set; }


        /// <summary>
        /// Текущая последовательность экранов / шагов ПД
        /// </summary>
        SortedDictionary<int, UserControl> CurrentFrameSequence { get; }
        /// <summary>
        /// Обновляет текущую последовательность экранов. 
        /// Даже в случае с линейным ПД, могут быть реализованы какие-то доп. условия, 
        /// с какими-либо экранами или фреймами. И в случае нелинейного ПД, последовательность 
        /// отображения экранов может меняться.
        /// </summary>
        void RefreshCurrentFrameSequence();

        /// <summary>
        /// Позволяет передать в модуль ссылку на контейнер, который размещает модуль. 
        /// Реализуется в случае необходимости вызова определенных методов из модуля 
        /// родительской формы. Например, в случае необходимости отображения модуля на 
        /// нескольких формах.
        /// </summary>
        Form SimpleParent { get; set; }

        /// <summary>
        /// Subscribers should read CurrentFrameSequence again after this event, because the steps
        /// shown and their order can change at run time.
        /// </summary>
        event EventHandler OnCurrentFrameSequenceChanged;
        /// <summary>
        /// Passes the frame that has just become current.
        /// </summary>
        event Action<UserControl> OnFrameChanged;
        event EventHandler OnFormTitleChanged;

        /// <summary>
        /// Navigation calls work on the ordered keys of CurrentFrameSequence; what is returned past
        /// the first or last step is up to the implementation.
        /// </summary>
        UserControl GetCurrFrame();
        UserControl GetNextFrame();
        UserControl GetPrevFrame();
        /// <summary>
        /// Returns a frame picked by its identifier instead of by its place in the sequence.
        /// </summary>
        UserControl GetFreeFrame(string ID);

        #endregion // Общий код для всех мастеров (от 07.05.2012)

    }
}
