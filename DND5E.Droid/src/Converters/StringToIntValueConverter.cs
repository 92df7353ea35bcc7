/*
 * Maps a condition name string to an Android drawable resource ID, so a binding can show the
 * matching icon. Matching is exact and case-sensitive, through a switch over fixed names. Any
 * other string, including null, falls through to the default icon.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using DND5E.Droid;

namespace DND5E.Droid.Converters
{
    public class StringToIntValueConverter : MvxValueConverter<string, int>
    {
        /// <summary>
        /// Every branch overwrites the starting 0, and the default branch means an ID is always
        /// returned. For example, "Stunned" gives StunnedIcon, while "stunned" or "Poisoned" gives
        /// AccessoryIcon366x328.
        /// </summary>
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            var drawableImageID = 0;

            switch (value)
            {
                case "Blinded":
                    drawableImageID = Resource.Drawable.BlindIcon;
                    break;

                case "Charmed":
                    drawableImageID = Resource.Drawable.CharmIcon;
                    break;

                case "Dead":
                    drawableImageID = Resource.Drawable.DeadIcon;
                    break;

                case "Deafened":
                    drawableImageID = Resource.Drawable.DeafIcon;
                    break;

                case "Frightened":
                    drawableImageID = Resource.Drawable.FrightenedIcon;
                    break;


                case "Grappled":
                    drawableImageID = Resource.Drawable.GrappledIcon;
                    break;

                case "Incapacitated":
                    drawableImageID = Resource.Drawable.IncapacitatedIcon;
                    break;

                case "Invisible":
                    drawableImageID = Resource.Drawable.InvisibleIcon;
                    break;

                case "Paralyzed":
                    drawableImageID = Resource.Drawable.ParalyzedIcon;
                    break;

                case "Petrified":
                    drawableImageID = Resource.Drawable.PetrifiedIcon;
                    break;

                case "Poison":
                    drawableImageID = Resource.Drawable.PoisonIcon;
                    break;

                case "Prone":
                    drawableImageID = Resource.Drawable.ProneIcon;
                    break;

                case "Restrained":
                    drawableImageID = Resource.Drawable.RestrainedIcon;
                    break;

                case "Slowed":
                    drawableImageID = Resource.Drawable.SlowedIcon;
                    break;

                case "Stunned":
                    drawableImageID = Resource.Drawable.StunnedIcon;
                    break;

                case "Unconscious":
                    drawableImageID = Resource.Drawable.UnconsciousIcon;
                    break;

                // Reached for null, empty or unlisted strings, since a switch on a null string
                // matches no case label.
                default:
                    drawableImageID = Resource.Drawable.AccessoryIcon366x328;
                    break;
            }

            return drawableImageID;
        }
    }
}
