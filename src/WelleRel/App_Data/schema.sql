-- The tables that the models of WelleRel.cs map.
CREATE TABLE `Units` (
    `id` INT NOT NULL,
    `name` VARCHAR(255) NULL,
    `abbreviation` VARCHAR(255) NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `supplies` (
    `id` INT NOT NULL,
    `stocknumber` VARCHAR(255) NULL,
    `details` VARCHAR(255) NULL,
    `unit_id` INT NOT NULL,
    `reorderpoint` INT NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `offices` (
    `id` INT NOT NULL,
    `code` VARCHAR(255) NULL,
    `name` VARCHAR(255) NULL,
    `head` VARCHAR(255) NULL,
    `head_title` VARCHAR(255) NULL,
    `head_office` INT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `users` (
    `id` INT NOT NULL,
    `lastname` VARCHAR(255) NULL,
    `firstname` VARCHAR(255) NULL,
    `position` VARCHAR(255) NULL,
    `Office` VARCHAR(255) NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `requests` (
    `id` INT NOT NULL,
    `local` VARCHAR(255) NULL,
    `requestor_id` INT NULL,
    `office_id` INT NULL,
    `issued_by` INT NULL,
    `remarks` VARCHAR(255) NULL,
    `purpose` VARCHAR(255) NULL,
    `status` VARCHAR(255) NULL,
    `released_by` INT NULL,
    `released_at` DATETIME NULL,
    `approved_at` DATETIME NULL,
    `cancelled_by` INT NULL,
    `cancelled_at` DATETIME NULL,
    `created_at` DATETIME NULL,
    `updated_at` DATETIME NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `requests_supplies` (
    `supply_id` INT NOT NULL,
    `request_id` INT NOT NULL,
    `quantity_requested` INT NOT NULL,
    `quantity_issued` INT NULL,
    `quantity_released` INT NULL,
    `comments` VARCHAR(255) NULL,
    PRIMARY KEY (`supply_id`, `request_id`)
);

CREATE TABLE `requests_signatories` (
    `id` VARCHAR(255) NOT NULL,
    `request_id` INT NOT NULL,
    `requestor_name` VARCHAR(255) NULL,
    `requestor_designation` VARCHAR(255) NULL,
    `approver_name` VARCHAR(255) NULL,
    `approver_designation` VARCHAR(255) NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `stockcards` (
    `id` INT NOT NULL,
    `date` DATETIME NOT NULL,
    `supply_id` INT NOT NULL,
    `reference` VARCHAR(255) NULL,
    `organization` VARCHAR(255) NULL,
    `received_quantity` INT NULL,
    `received_cost` DECIMAL(18,2) NULL,
    `total_received_cost` DECIMAL(18,2) NULL,
    `issued_quantity` INT NULL,
    `issued_cost` DECIMAL(18,2) NULL,
    `total_issued_cost` DECIMAL(18,2) NULL,
    `balance_quantity` INT NULL,
    `balance_cost` DECIMAL(18,2) NULL,
    `total_balance_cost` DECIMAL(18,2) NULL,
    `created_at` DATETIME NOT NULL,
    PRIMARY KEY (`id`)
);

CREATE TABLE `adjustments_header` (
    `ID` INT NOT NULL,
    `local` VARCHAR(255) NULL,
    `reference` VARCHAR(255) NULL,
    `reasonLeadingTo` VARCHAR(255) NULL,
    `details` VARCHAR(255) NULL,
    `action` VARCHAR(255) NULL,
    `processed_by` INT NOT NULL,
    `created_at` DATETIME NOT NULL,
    PRIMARY KEY (`ID`)
);

CREATE TABLE `adjustments_details` (
    `id` INT NOT NULL,
    `adjustment_id` INT NOT NULL,
    `supply_id` INT NOT NULL,
    `quantity` INT NOT NULL,
    `unit_cost` DECIMAL(18,2) NULL,
    `total_cost` DECIMAL(18,2) NULL,
    PRIMARY KEY (`id`)
);
