/*
 * Checks small app rules: how NetworkStatus names the connection kinds, that models raise
 * PropertyChanged under the changed property's name, and how MyLabel derives FontSize from a named
 * size and a factor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;
using Social.Models;
using Xamarin.Forms;
using Xunit;

namespace Social.Tests
{
    public class RulesTests : AppTest
    {
        public RulesTests(PhoneFixture fx) : base(fx) { }

        [Fact]
        public void TheConnectionIsNoneOrItsKinds()
        {
            var n = new NetworkStatus();
            Assert.Equal("None", n.GetConnectionType(new ConnectionType[0]));
            // An empty or null set both give "None". Repeated kinds are dropped, keeping
            // first-seen order, and the rest are joined with ", ".
            Assert.Equal("None", n.GetConnectionType(null));
            Assert.Equal("Desktop", n.GetConnectionType(new[] { ConnectionType.Desktop }));
            Assert.Equal("WiFi, Cellular", n.GetConnectionType(new[] { ConnectionType.WiFi, ConnectionType.Cellular, ConnectionType.WiFi }));
        }

        [Fact]
        public void ModelsAnnounceAChangeUnderThePropertyName()
        {
            var names = new List<string>();
            var p = new Person();
            // Both handlers append to one list, so the expected order follows the order in which
            // the properties are set.
            p.PropertyChanged += (o, e) => names.Add(e.PropertyName);
            p.Org_name = "ООО «Ромашка»";
            var s = new Survay();
            s.PropertyChanged += (o, e) => names.Add(e.PropertyName);
            s.URL = "http://localhost/survey";
            Assert.Equal(new[] { nameof(Person.Org_name), nameof(Survay.URL) }, names);
        }

        [Fact]
        public async Task MyLabelSizeIsTheNamedSizeTimesTheFactor()
        {
            // Launch runs first so Forms is initialised before Device.GetNamedSize is called on
            // the main thread.
            await Launch();
            await Main(() =>
            {
                var l = new MyLabel { NamedFontSize = NamedSize.Large };
                Assert.Equal(Device.GetNamedSize(NamedSize.Large, l), l.FontSize);
                l.FontSizeFactor = 0.5;
                // FontSize is recomputed when either input changes: the Large size times 0.5, then
                // the Micro size times 0.5.
                Assert.Equal(Device.GetNamedSize(NamedSize.Large, l) * 0.5, l.FontSize);
                l.NamedFontSize = NamedSize.Micro;
                Assert.Equal(Device.GetNamedSize(NamedSize.Micro, l) * 0.5, l.FontSize);
                // Compares this label's Micro × 0.5 with Large × 0.5 on a new label, so the named
                // size still changes the result.
                Assert.NotEqual(l.FontSize, new MyLabel { NamedFontSize = NamedSize.Large, FontSizeFactor = 0.5 }.FontSize);
            });
        }
    }
}
