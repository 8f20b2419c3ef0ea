// The tutorial namespace: CustomizationHeroPopup names it in a using line only.
namespace Tutorial
{
}
