/*
 * Assembles a ConfigurationProvider from injected services and returns it only after calling its
 * Setup. The factory keeps the services in read-only fields and hands the same instances to every
 * provider it creates.
 */
using System;
using Configuration.Generator.Families;
using Configuration.Generator.Shared;
using Configuration.Generator.Shared.Services;
using Configuration.Generator.Validation;

namespace Configuration.Generator.Factories
{
    public class ConfigurationProviderFactory
    {
        private readonly IConfigurationSettings _configurationSettings;
        private readonly IExtensionsService _extensionsService;
        private readonly IBaseExtensionFactory _baseExtensionFactory;
        private readonly IConfigurationParser _configurationParser;
        private readonly IConfigurationCompiler _configurationCompiler;
        private readonly IConfigurationVariationGenerator _configurationVariationGenerator;
        private readonly IConfigurationValidation _configurationValidation;
        private readonly IConfigurationFamilyCreator _configurationFamilyCreator;

        public ConfigurationProviderFactory(
            IConfigurationSettings configurationSettings, IExtensionsService extensionsService,
            IBaseExtensionFactory baseExtensionFactory, IConfigurationCompiler configurationCompiler,
            IConfigurationVariationGenerator configurationVariationGenerator, 
            IConfigurationParser configurationParser, 
            IConfigurationValidation configurationValidation,
            IConfigurationFamilyCreator configurationFamilyCreator)
        {
            // Only the settings dependency is null-checked: a null value throws
            // ArgumentNullException here, before any provider exists, while the other services are
            // stored as given.
            _configurationSettings =
                configurationSettings ?? throw new ArgumentNullException(nameof(configurationSettings));
            _extensionsService = extensionsService;
            _baseExtensionFactory = baseExtensionFactory;
            _configurationCompiler = configurationCompiler;
            _configurationVariationGenerator = configurationVariationGenerator;
            _configurationParser = configurationParser;
            _configurationValidation = configurationValidation;
            _configurationFamilyCreator = configurationFamilyCreator;
        }

        /// <summary>
        /// Each call creates a new provider, and every provider from this factory receives the same
        /// service references.
        /// </summary>
        public IConfigurationProvider Create()
        {
            // The argument order follows the provider's constructor, not this factory's parameter
            // order; because every parameter has a distinct interface type, the compiler catches a
            // swap.
            var configurationProvider = new ConfigurationProvider(
                _configurationSettings,
                _baseExtensionFactory,
                _configurationCompiler,
                _configurationVariationGenerator,
                _configurationParser,
                _configurationValidation,
                _extensionsService,
                _configurationFamilyCreator);
            // Setup runs before the provider is returned, so callers of Create receive a provider
            // that has already been set up.
            configurationProvider.Setup();
            return configurationProvider;
        }
    }
}
