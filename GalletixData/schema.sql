-- The whole database. Percentages (ranges.rti_percentage, store.commission_percentage) are fractions:
-- 0.05 is five percent.

CREATE TABLE ranges (
    range_id serial PRIMARY KEY,
    name varchar(50) NOT NULL,
    rti_percentage double precision NOT NULL DEFAULT 0
);

CREATE TABLE package (
    package_id serial PRIMARY KEY,
    name varchar(50) NOT NULL
);

CREATE TABLE users (
    user_id serial PRIMARY KEY,
    user_name varchar(50) NOT NULL,
    names varchar(100),
    last_names varchar(100),
    sponsor_id int REFERENCES users,
    range_id int REFERENCES ranges,
    package_id int REFERENCES package
);

CREATE TABLE network_period (
    network_period_id serial PRIMARY KEY,
    name varchar(50) NOT NULL
);

CREATE TABLE commission_period (
    commission_period_id serial PRIMARY KEY,
    name varchar(50) NOT NULL,
    is_active boolean NOT NULL DEFAULT false
);

CREATE TABLE commission (
    commission_id serial PRIMARY KEY,
    commission_period_id int NOT NULL REFERENCES commission_period,
    user_id int NOT NULL REFERENCES users,
    pp double precision NOT NULL DEFAULT 0,
    vg double precision NOT NULL DEFAULT 0,
    status varchar(20),
    patron_bonus double precision NOT NULL DEFAULT 0,
    patron_level1 double precision NOT NULL DEFAULT 0,
    patron_level2 double precision NOT NULL DEFAULT 0,
    patron_level3 double precision NOT NULL DEFAULT 0,
    patron_level4 double precision NOT NULL DEFAULT 0,
    patron_level5 double precision NOT NULL DEFAULT 0,
    patron_level6 double precision NOT NULL DEFAULT 0,
    patron_level7 double precision NOT NULL DEFAULT 0,
    retirement_bonus double precision NOT NULL DEFAULT 0,
    retirement_level1 double precision NOT NULL DEFAULT 0,
    retirement_level2 double precision NOT NULL DEFAULT 0,
    retirement_level3 double precision NOT NULL DEFAULT 0,
    retirement_level4 double precision NOT NULL DEFAULT 0,
    retirement_level5 double precision NOT NULL DEFAULT 0,
    retirement_level6 double precision NOT NULL DEFAULT 0,
    retirement_level7 double precision NOT NULL DEFAULT 0,
    retirement_level8 double precision NOT NULL DEFAULT 0,
    retirement_level9 double precision NOT NULL DEFAULT 0,
    retirement_level10 double precision NOT NULL DEFAULT 0,
    rti_bonus double precision NOT NULL DEFAULT 0,
    extra_bonus double precision NOT NULL DEFAULT 0,
    total_commission double precision GENERATED ALWAYS AS (patron_bonus + retirement_bonus + rti_bonus + extra_bonus) STORED,
    UNIQUE (commission_period_id, user_id)
);

CREATE TABLE store (
    store_id serial PRIMARY KEY,
    name varchar(100) NOT NULL,
    commission_percentage double precision NOT NULL DEFAULT 0
);

CREATE TABLE purchase (
    purchase_id serial PRIMARY KEY,
    user_id int NOT NULL REFERENCES users,
    store_id int NOT NULL REFERENCES store,
    commission_period_id int NOT NULL REFERENCES commission_period,
    package_id int REFERENCES package,
    net_amount double precision NOT NULL,
    real_points double precision NOT NULL
);

CREATE TABLE type_movement_of_committees (
    type_movement_of_committees_id int PRIMARY KEY,
    name varchar(50) NOT NULL
);

INSERT INTO type_movement_of_committees VALUES
    (1, 'Comisión del periodo'),
    (2, 'Comisión recibida'),
    (3, 'Retiro'),
    (5, 'Comisión compartida');

CREATE TABLE movement_of_committees (
    movement_of_committees_id serial PRIMARY KEY,
    user_id int NOT NULL REFERENCES users,
    mapping_type_movement_of_committees_id int NOT NULL REFERENCES type_movement_of_committees,
    type_of_movement varchar(10) NOT NULL,
    purchase_id int REFERENCES purchase,
    commission_period_id int REFERENCES commission_period,
    concept varchar(200),
    receipt varchar(100),
    file_name varchar(200),
    amount double precision NOT NULL,
    status varchar(20) NOT NULL,
    observation varchar(200),
    creation_time timestamp NOT NULL,
    last_modifier_time timestamp,
    creation_user int NOT NULL,
    last_modifier_user int
);

CREATE TABLE product (
    product_id serial PRIMARY KEY,
    name varchar(100) NOT NULL
);

CREATE TABLE store_inventory (
    store_id int NOT NULL REFERENCES store,
    product_id int NOT NULL REFERENCES product,
    quantity int NOT NULL,
    free_stock boolean NOT NULL,
    PRIMARY KEY (store_id, product_id)
);

CREATE TABLE wholesale_order (
    wholesale_order_id serial PRIMARY KEY,
    warehouse_id int NOT NULL REFERENCES store,
    store_id int NOT NULL REFERENCES store,
    gross_amount double precision NOT NULL,
    net_amount double precision NOT NULL,
    quantity int NOT NULL,
    status_purchase varchar(20),
    shipping_status varchar(20),
    type_purchase_wholesale_id int NOT NULL,
    type_payment varchar(50),
    payment_date timestamp,
    creation_time timestamp NOT NULL,
    last_modifier_time timestamp NOT NULL,
    creation_user int NOT NULL,
    last_modifier_user int NOT NULL
);

CREATE TABLE wholesale_order_detail (
    wholesale_order_detail_id serial PRIMARY KEY,
    wholesale_order_id int NOT NULL REFERENCES wholesale_order ON DELETE CASCADE,
    product_id int NOT NULL REFERENCES product,
    quantity int NOT NULL,
    subtotal_gross_amount double precision NOT NULL,
    subtotal_net_amount double precision NOT NULL
);

CREATE TABLE payment_deposit_wholesale (
    payment_deposit_wholesale_id serial PRIMARY KEY,
    wholesale_order_id int NOT NULL REFERENCES wholesale_order ON DELETE CASCADE,
    payment_date timestamp NOT NULL,
    bank varchar(50),
    image_url varchar(200),
    operating_number varchar(50),
    creation_time timestamp NOT NULL,
    last_modifier_time timestamp NOT NULL,
    creation_user int NOT NULL,
    last_modifier_user int NOT NULL
);

CREATE TABLE commission_wholesale (
    commission_period_id int NOT NULL REFERENCES commission_period,
    store_id int NOT NULL REFERENCES store,
    amount double precision NOT NULL,
    PRIMARY KEY (commission_period_id, store_id)
);
