/*
 * Exposes a compare-type combo box and a value text box through IApplicationControlBase, so a
 * notification rule can be read from and written to the form.
 */
namespace ZalleDex.Views.Sensor.FenneTro._1
{
    using System.Windows.Controls;
    using Belvador;
    using EllaTix;

	/// <summary>
	/// Interaction logic for notification1.xaml
	/// </summary>
	public partial class Notification1 : UserControl, IApplicationControlBase
	{
		#region Constructors

		public Notification1()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Public Properties

		/// <summary>Gets or sets CompareType.</summary>
		public eCompareType CompareType
		{
			get
			{
				// Only two results come back: index 0 reads as GreaterThan, and any other index,
				// including -1 when nothing is selected, reads as LessThan.
				return this.uxCompareType.SelectedIndex == 0 ? eCompareType.GreaterThan : eCompareType.LessThan;
			}

			set
			{
				// The Current variants fold into their plain forms, and Equal or unknown values
				// fall to index 0, so writing Equal and reading back gives GreaterThan.
				switch (value)
				{
					case eCompareType.GreaterThan:
					case eCompareType.GreaterThanCurrent:
						this.uxCompareType.SelectedIndex = 0;
						break;

					case eCompareType.LessThan:
					case eCompareType.LessThanCurrent:
						this.uxCompareType.SelectedIndex = 1;
						break;

					case eCompareType.Equal:
					default:
						this.uxCompareType.SelectedIndex = 0;
						break;
				}
			}
		}

		/// <summary>Gets or sets CompareValue.</summary>
        public string CompareValue
        {
            get
            {
                double val = this.uxCompareValue.Text.ToDouble();
                return (val == double.MinValue ? 0 : val).ToString();
            }

            set
            {
                double val = value.ToDouble();
                if (val == double.MinValue)
                {
                    val = 0;
                }

                this.uxCompareValue.Text = val.ToString();
            }
        }

		/// <summary>Gets CompareLabel.</summary>
		public string CompareLabel
		{
			get
			{
				// Throws if uxLabel has no Content, since ToString is called on it directly.
				return this.uxLabel.Content.ToString();
			}
		}

		#endregion
	}
}
