// Stand-in for Plugin.Segmented: EnrollmentPage.xaml declares its Plugin.Segmented.Control namespace but uses none of its types.
