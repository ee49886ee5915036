namespace PunkAchievements
{
  public static class Achievement
  {
    // The names are the achievement API names on the platforms.
    public enum ID
    {
      Acceptance,
      BadAccountant,
      Complete,
      FamilyPhoto,
      Heart,
      Influencer,
      Necessities,
      NotNow,
      Oops,
      Overruled,
    }
  }
}
